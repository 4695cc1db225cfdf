namespace Precision.Common;

/// <summary>
/// String and collection helpers that the parts call on every kind of value.
/// </summary>
public static class CommonExtensions
{
    public static bool IsNullOrEmpty(this string value) => string.IsNullOrEmpty(value);

    public static bool IsNotNullOrEmpty(this string value) => !string.IsNullOrEmpty(value);

    public static bool IsNullOrWhiteSpace(this string value) => string.IsNullOrWhiteSpace(value);

    public static bool IsNotNullOrWhiteSpace(this string value) => !string.IsNullOrWhiteSpace(value);

    public static bool IsNullOrEmpty<T>(this IEnumerable<T> items) => items == null || !items.Any();

    public static bool None<T>(this IEnumerable<T> items) => !items.Any();

    public static bool None<T>(this IEnumerable<T> items, Func<T, bool> predicate) => !items.Any(predicate);
}

/// <summary>
/// Prints rows as a text table, each column padded to its widest cell.
/// </summary>
public static class ArrayPrinter
{
    public static string GetDataInTableFormat(List<string[]> rows)
    {
        var columns = rows.Max(r => r.Length);
        var widths = Enumerable.Range(0, columns)
            .Select(c => rows.Max(r => c < r.Length ? (r[c] ?? "").Length : 0)).ToArray();
        return string.Join(Environment.NewLine, rows.Select(r =>
            "| " + string.Join(" | ", Enumerable.Range(0, columns).Select(c => (c < r.Length ? r[c] ?? "" : "").PadRight(widths[c]))) + " |"));
    }
}
