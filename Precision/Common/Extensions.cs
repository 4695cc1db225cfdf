/*
 * Extension helpers for sequences, dates and exceptions. They run actions over sequences, either
 * at once or lazily, truncate DateTime values to a time interval, and flatten exception chains
 * into text.
 */
using System.Text;

namespace Precision.Common;

public static class Extensions
{
    public static IEnumerable<T> ForEach<T>(
        this IEnumerable<T> items,
        Action<T> action)
    {
        // Enumerates the source once here and then returns the same sequence, so a lazy source is
        // enumerated again by whoever reads the result.
        foreach (var item in items)
            action(item);
        return items;
    }

    public static async Task<T[]> ForEachAsync<T>(
        this Task<T[]> itemsTask,
        Action<T> action)
    {
        var items = await itemsTask;
        return items.ForEach(action).ToArray();
    }

    public static DateTime? Truncate(
        this DateTime? dateTime,
        TimeSpan timeSpan)
    {
        if (dateTime == null)
            return dateTime;

        return Truncate((DateTime)dateTime, timeSpan);
    }

    public static DateTime Truncate(this DateTime dateTime, TimeSpan timeSpan)
    {
        // A zero interval returns early, because the modulo below would divide by zero.
        if (timeSpan == TimeSpan.Zero)
            return dateTime;
        if (dateTime == DateTime.MinValue || dateTime == DateTime.MaxValue)
            return dateTime;

        // Removes the remainder of ticks. For example, 10:07:45 with a 5-minute span drops 2:45
        // and gives 10:05:00.
        return dateTime.AddTicks(-(dateTime.Ticks % timeSpan.Ticks));
    }

    public static void Consume<TSource>(this IEnumerable<TSource> source)
    {
        // Forces a lazy sequence, such as one from FromEach, to run to the end so its side effects
        // happen.
        foreach (TSource _ in source)
        {
        }
    }

    public static IEnumerable<U> FromEach<T, U>(this T[] items, Func<T, U> action)
    {
        // Deferred: the action runs only as the caller enumerates the result.
        foreach (var item in items)
            yield return action(item);
    }

    public static IEnumerable<U> FromEach<T, U>(this IEnumerable<T> items, Func<T, U> action)
    {
        foreach (var item in items)
            yield return action(item);
    }

    public static string GetErrorMessages(this Exception ex, bool includeStackTrace = false)
    {
        StringBuilder sb = new StringBuilder();
        // Walks the InnerException chain from the outermost exception inward and writes one
        // message line per level.
        while (ex != null)
        {
            sb.AppendLine(ex.Message);
            if (includeStackTrace)
                sb.AppendLine(ex.StackTrace);
            ex = ex.InnerException;
        }
        return sb.ToString();
    }

    public static string ExtractStackTrace(this Exception ex)
    {
        var sb = new StringBuilder();
        while (ex != null)
        {
            sb.AppendLine($"{ex.StackTrace}");
            ex = ex.InnerException;
        }
        return sb.ToString().Replace(" in ", "\r\n\t in ");
    }

    public static string StringJoin(this IEnumerable<string> strings, string separator)
    {
        if (strings == null)
            return string.Empty;
        // Null input gives an empty string. Entries that fail IsNotNullOrWhiteSpace are dropped,
        // so no empty separators are left between them.
        return string.Join(separator, strings.Where(x => x.IsNotNullOrWhiteSpace()).ToArray());
    }
}
