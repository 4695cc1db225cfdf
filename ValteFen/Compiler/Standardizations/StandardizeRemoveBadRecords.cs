using System.Linq;
using System.Text.RegularExpressions;
using ValteFen.Compiler.Data;
using Serilog;

namespace ValteFen.Compiler.Standardizations;

/// <summary>
/// Guard standardization that deletes malformed BodyPep rows whose CategoryCode
/// does not match the expected pattern <c>Letter Digit AlphaNum - 3 Digits [A-D]</c>
/// (e.g. <c>B6X-814D</c>).
/// </summary>
public static class StandardizeRemoveBadRecords
{
    /// <summary>
    /// Only BodyPep rows are checked; rows of other categories are always kept.
    /// </summary>
    public static ValteFenRecord[] DeleteBadRecords(this ValteFenRecord[] records)
    {
        var list = records.ToList();
        // The pattern is case-sensitive and anchored: "b6x-814d" or "B6X-814DX" is removed.
        var removed = list.RemoveAll(r =>
            r.Category == "BodyPep" &&
            !Regex.IsMatch(r.CategoryCode, @"^[A-Z][0-9][A-Z0-9]-\d{3}[ABCD]$"));

        if (removed > 0)
            Log.Warning("Removed {Count} invalid BodyPep records that had bad CategoryCodes", removed);

        return list.ToArray();
    }
}
