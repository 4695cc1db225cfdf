/*
 * Runs a set of consistency checks over a compiler's ValteFenRecords and reports the failures
 * through Serilog. The instance Validate reflects over non-public instance methods and orders them
 * by ValidateOrderAttribute.Order, with untagged methods last. It invokes only those shaped
 * bool(out List<string[]>). Each check fills its out list with a title row, a header row and one
 * row per offending item, and on failure adds a one-line summary to _failedAreas. Rows from failed
 * checks collect in _errorsToLog and are printed as a single table at the end. The static Validate
 * returns true only when _failedAreas stays empty.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using ValteFen.Compiler.Data;
using ValteFen.Compiler.Fabrication;
using ValteFen.Compiler.Helpers;
using Precision.Common;
using Serilog;

#endregion

namespace ValteFen.Compiler;

/// <summary>
///     Verifies the 'data integrity' of a <see cref="ValteFenCompiler" />.
/// </summary>
public class DataIntegrity
{
    /// <summary>
    /// Logger bound to this class's source context; see the constructor.
    /// </summary>
    private readonly ILogger log;
    private readonly ValteFenCompiler _compiler;
    private readonly DealerVehicle _dealerVehicle;

    /// <summary>Gets the errors to log.</summary>
    readonly List<string[]> _errorsToLog = new();

    /// <summary>
    /// One summary line per failed check; its count alone decides the result of the static
    /// Validate.
    /// </summary>
    readonly List<string> _failedAreas = new();

    /// <summary>Initializes a new instance of the <see cref="DataIntegrity" /> class.</summary>
    /// <param name="compiler">The compiler.</param>
    /// <param name="dealerVehicle">The dealer vehicle.</param>
    public DataIntegrity(ValteFenCompiler compiler, DealerVehicle dealerVehicle)
    {
        // SourceContext is set to the class name, so Serilog minimum-level overrides keyed on
        // source context apply to these messages.
        log = Serilog.Log.ForContext("SourceContext", nameof(DataIntegrity));
        _compiler = compiler;
        _dealerVehicle = dealerVehicle;
    }

    /// <summary>Whether all <see cref="ValteFenRecord" />s have a
    ///     Categorycode.</summary>
    /// <param name="errorsToLog">The errors to log.</param>
    /// <returns>A Boolean value indicating whether All_ValteFens_Have_A_CategoryCode</returns>
    [ValidateOrder(0.001)]
    internal bool All_ValteFens_Have_A_CategoryCode(out List<string[]> errorsToLog)
    {
        // The first two rows are a title and column headers; they reach the log only if this check
        // fails, because Validate discards the list on success.
        errorsToLog = new()
        {
            new[] { "Categories missing a CategoryCode" },
            new[] { "Category", "Periods", "RawDescription" },
        };

        // Keeps records with an empty CategoryCode, outside the "Combined" period, without
        // IYST_NoCode, and for which HasAttribute(StandardizeCode, Failed) holds. Because the
        // filter already requires an empty CategoryCode, the grouping conditionals always pick
        // Category and CategoryDescription. Example: Category X seen in periods P1 and P2 yields
        // the row X, "P1,P2", description.
        string[][] missing = _compiler.ValteFenRecords.Where(x =>
                x.CategoryCode.IsNullOrEmpty() &&
                x.Period != "Combined" &&
                !x.HasAttribute(Attributes.IYST_NoCode) &&
                x.HasAttribute(Attributes.StandardizeCode, Attributes.Failed))
            .GroupBy(x => new
            {
                Key = (x.CategoryCode.IsNullOrEmpty() ? x.Category : x.SubCategory),
                Description = (x.CategoryCode.IsNullOrEmpty() ? x.CategoryDescription : x.SubCategoryDescription),
            })
            .Select(fts => new[]
            {
                fts.Key.Key, fts.Select(x => x.Period ?? "")
                    .Distinct()
                    .StringJoin(","),
                fts.Key.Description,
            }).ToArray();

        if (missing.Any())
        {
            // The count is of grouped rows, not of individual records.
            _failedAreas.Add($"!!{missing.Length} ConcepCodes are missing");
            errorsToLog.AddRange(missing);
            return false;
        }
        return true;
    }

    /// <summary>Whether all <see cref="ValteFenRecord" />s have a FamilySegmentTotal.</summary>
    /// <param name="errorsToLog">The errors to log.</param>
    /// <returns>True for success</returns>
    [ValidateOrder(1.002)]
    internal bool All_ValteFens_Have_A_FamilyTotal(out List<string[]> errorsToLog)
    {
        // Title and header are padded to three cells to match the width of the data rows.
        errorsToLog = new()
        {
            new[] { "FabricateFamilySegmentTotals skipped entries", "", "" },
            new[] { "FamilySegment", "SubCategory", "Codes" },
        };

        // Groups records whose FamilySegmentTotalIndex is -2 and that have a CategoryCode by
        // FamilySegment and SubCategory. Each row's third cell is the group's distinct
        // SubCategoryCodes, sorted and comma-joined.
        string[][] wasSkipped = _compiler.ValteFenRecords.Where(x => x.FamilySegmentTotalIndex == -2 && x.CategoryCode.IsNotNullOrEmpty()).GroupBy(x => new { x.FamilySegment, x.SubCategory }).Select(x =>
                new[]
                {
                    x.Key.FamilySegment, x.Key.SubCategory,
                    x.Select(ft => ft.SubCategoryCode).Distinct().OrderBy(c => c).StringJoin(",")
                })
            .ToArray();

        if (wasSkipped.Any())
        {
            _failedAreas.Add($"FabricateFamilySegmentTotals skipped {wasSkipped.Length} entries");
            errorsToLog.AddRange(wasSkipped);
            return false;
        }
        return true;
    }

    /// <summary>Whether all ConcepCodes match the correct format.</summary>
    /// <param name="errorsToLog">The errors to log.</param>
    /// <returns>True for success</returns>
    [ValidateOrder(2.001)]
    internal bool Codes_Are_Formatted_Correctly(out List<string[]> errorsToLog)
    {
        errorsToLog = new()
        {
            new[] { "Malformed ConcepCodes" }, new[] { "Category", "ConcepCode", "Description", "RawDescription" },
        };

        // All format checks below run only over this array, which excludes the "Combined" period
        // and IYST_NoCode records.
        ValteFenRecord[] fts = _compiler.ValteFenRecords.Where(x => x.Period != "Combined").Where(x => !x.HasAttribute(Attributes.IYST_NoCode)).ToArray();

        // Check Category entries
        var s = new HashSet<string>();
        // Entity codes must be uppercase letter, digit, letter or digit, '.', letter or digit,
        // '/', letter or digit, then an optional '|' plus letter. For example, "A1B.C/D" and
        // "A1B.C/D|E" pass, while "a1B.C/D" fails. Empty codes are skipped here. Each failure
        // becomes a '~'-joined string, so the HashSet removes repeats across all queries.
        IEnumerable<string> entitiesList = fts.Where(x => x.Category == "Entity").Where(x =>
                x.CategoryCode.IsNotNullOrEmpty() && !Regex.IsMatch(x.CategoryCode, @"^[A-Z][0-9][A-Z0-9]\.[A-Z0-9]\/[A-Z0-9](\|[A-Z])?$"))
            .Select(x =>
                string.Join('~', "Entity", x.CategoryCode, x.CategoryDescription, x.RawCategoryDescription))
            .Distinct();
        s.UnionWith(entitiesList);

        // Check SubCategory entries
        entitiesList = fts.Where(x => x.SubCategory == "Entity").Where(x =>
                x.SubCategoryCode.IsNotNullOrEmpty() && !Regex.IsMatch(x.SubCategoryCode, @"^[A-Z][0-9][A-Z0-9]\.[A-Z0-9]\/[A-Z0-9](\|[A-Z])?$"))
            .Select(x =>
                string.Join('~', "Entity", x.SubCategoryCode, x.SubCategoryDescription, x.RawSubCategoryDescription))
            .Distinct();
        s.UnionWith(entitiesList);

        // Powertrain codes use the shorter form "X/Y" with an optional "|Z", for example "4/2" or
        // "4/2|A".
        entitiesList = fts.Where(x => x.Category == "Powertrain")
            .Where(x => x.CategoryCode.IsNotNullOrEmpty() && !Regex.IsMatch(x.CategoryCode, @"^[A-Z0-9]\/[A-Z0-9](\|[A-Z])?$"))
            .Select(x =>
                string.Join('~', "Powertrain", x.CategoryCode, x.CategoryDescription, x.RawCategoryDescription))
            .Distinct();
        s.UnionWith(entitiesList);

        // Same Powertrain rule applied to the SubCategory side of each record.
        entitiesList = fts.Where(x => x.SubCategory == "Powertrain").Where(x =>
                x.SubCategoryCode.IsNotNullOrEmpty() && !Regex.IsMatch(x.SubCategoryCode, @"^[A-Z0-9]\/[A-Z0-9](\|[A-Z])?$"))
            .Select(x =>
                string.Join('~', "Powertrain", x.SubCategoryCode, x.SubCategoryDescription, x.RawSubCategoryDescription))
            .Distinct();
        s.UnionWith(entitiesList);

        // BodyPep is checked on Category only: letter, digit, letter or digit, '-', three digits,
        // then one of A to D, for example "A1B-123C".
        entitiesList = fts.Where(x => x.Category == "BodyPep")
            .Where(x => x.CategoryCode.IsNotNullOrEmpty() &&
                        !Regex.IsMatch(x.CategoryCode, @"^[A-Z][0-9][A-Z0-9]-\d{3}[ABCD]$"))
            .Select(x => string.Join('~', "BodyPep", x.CategoryCode, x.CategoryDescription,
                x.RawCategoryDescription)).Distinct();
        s.UnionWith(entitiesList);

        if (s.Any())
        {
            // Splitting on '~' restores the cells; the first cell is the kind label set above.
            IEnumerable<string[]> items = s.Select(x => x.Split('~'));
            // Per-kind failure counts for the summary, for example "Entity:2;BodyPep:1".
            string p = items.GroupBy(x => x.First()).Select(x => $"{x.Key}:{x.Count()}").StringJoin(";");
            _failedAreas.Add($"{s.Count} invalid Concep Codes. {p}");
            errorsToLog.AddRange(items);
            return false;
        }
        return true;
    }

    /// <summary>Whether no duplicate ConcepCodes exist.</summary>
    /// <param name="errorsToLog">The errors to log.</param>
    /// <returns>True for success</returns>
    [ValidateOrder(3.001)]
    internal bool No_DuplicateConcepCodes_Exist(out List<string[]> errorsToLog)
    {
        errorsToLog = new()
        {
            new[] { "Duplicate ConcepCodes" }, new[] { "Category", "Code", "Descriptions" },
        };

        // Each Detail record contributes up to two "kind~code~description" strings, one for each
        // side whose code and description are both non-empty. The case-insensitive set collapses
        // entries that differ only in letter case. Grouping by kind and code then leaves more than
        // one entry only when descriptions differ. For example, "A1B.C/D" with "Red" and "Blue"
        // gives a row whose third cell is "Red\nBlue".
        string[][] wasSkipped = _compiler.ValteFenRecords
            .Where(x => x.SummaryOrDetail == "Detail")
            .SelectMany(x => new[]
                {
                    x.CategoryCode.IsNotNullOrEmpty() && x.CategoryDescription.IsNotNullOrEmpty() ? $"{x.Category}~{x.CategoryCode}~{x.CategoryDescription}" : null,
                    x.SubCategoryCode.IsNotNullOrEmpty() && x.SubCategoryDescription.IsNotNullOrEmpty() ? $"{x.SubCategory}~{x.SubCategoryCode}~{x.SubCategoryDescription}" : null
                })
            .Where(x => x != null)
            .ToHashSet(StringComparer.OrdinalIgnoreCase)
            .Select(x => x.Split('~'))
            .GroupBy(x => new { cat = x[0], code = x[1] })
            .Where(x => x.Count() > 1)
            .Select(x => new[] { x.Key.cat, x.Key.code, x.Select(y => y[2]).Distinct().StringJoin("\n") })
            .ToArray();

        if (wasSkipped.Any())
        {
            _failedAreas.Add($"{wasSkipped.Length} Duplicate ConcepCodes w/ different descriptions");
            errorsToLog.AddRange(wasSkipped);
            return false;
        }
        return true;
    }

    /// <summary>Whether all_vital_tables_exist.</summary>
    /// <param name="errorsToLog">The errors to log.</param>
    /// <returns>A Boolean value indicating whether All_Vital_Tables_Exist</returns>
    [ValidateOrder(4.001)]
    internal bool All_Vital_Tables_Exist(out List<string[]> errorsToLog)
    {
        errorsToLog = new()
        {
            new[] { "Category", "SubCategory", "" }, new[] { "Missing Tables", "", "" },
        };

        // Distinct (SummaryOrDetail, Category, SubCategory) triples. Below, the expected grid of 3
        // categories by 5 subcategories (15 pairs) is left-joined to the Detail pairs, and only
        // unmatched pairs remain. Dropping pairs whose two names are equal (Body/Body, Pep/Pep)
        // leaves 13 required tables.
        IEnumerable<(string SummaryOrDetail, string Category, string SubCategory)> vehicleTables =
            _compiler.ValteFenRecords.Select(x => (x.SummaryOrDetail, x.Category, x.SubCategory)).Distinct();

        (string Category, string SubCategory)[] detailsMissing = ((new[] { "Body", "BodyPep", "Pep" })
            .SelectMany(c => new[] { "Body", "Pep", "Paint", "Options", "Trim" }, (c, s) => (Category: c, SubCategory: s)))
            .GroupJoin(vehicleTables.Where(x => x.SummaryOrDetail == "Detail").Select(x => (x.Category, x.SubCategory)),
                g => g, t => t, (g, matches) => new { g, matches })
            .SelectMany(a => a.matches.DefaultIfEmpty(), (a, t) => new { a, t }).Where(a => a.t == default((string Category, string SubCategory)))
            .Select(a => a.a.g).Where(x => x.Category != x.SubCategory).ToArray();
        if (detailsMissing.Any())
        {
            // The empty third cell keeps each row as wide as the header rows.
            List<string[]> missingTables = detailsMissing.Select(x => new[] { x.Category, x.SubCategory, "" }).ToList();
            _failedAreas.Add($"Missing {missingTables.Count} Tables");
            errorsToLog.AddRange(missingTables);
            return false;
        }
        return true;
    }

    /// <summary>Whether no_codes_pruned.</summary>
    /// <param name="errorsToLog">The errors to log.</param>
    /// <returns>A Boolean value indicating whether No_Codes_Pruned</returns>
    [ValidateOrder(5.001)]
    internal bool No_Codes_Pruned(out List<string[]> errorsToLog)
    {
        errorsToLog = new()
        {
            new[] { "Codes Accidentally Pruned", "", "(Has Summary, but no details)" }, new[] { "Category", "Period", "Missing Codes" },
        };

        List<ValteFenRecord> valteFenRecords = _compiler.ValteFenRecords;
        // When SkipBodyPepDetail holds for this dealer vehicle, BodyPep records are removed, so
        // their summaries are not flagged for lacking details.
        if (FabricateBodyPep.SkipBodyPepDetail(_dealerVehicle))
        {
            valteFenRecords = valteFenRecords.Where(x => x.Category != "BodyPep").ToList();
        }

        // ignores [Paint] summaries
        (string Period, string Category, string MissingCodes)[] skipped = valteFenRecords.GroupBy(x => new
            {
                x.Period,
                x.Category
            })
            .Select(fts =>
            {
                // Paint summaries are left out here, so Paint codes are never reported.
                HashSet<string?> codesInSummary = fts.Where(x => x.SummaryOrDetail == "Summary" && x.Category != "Paint").Select(x => x.CategoryCode).ToHashSet();
                // Codes are compared per (Period, Category) group; null codes count as a value in
                // both sets.
                HashSet<string?> codesInDetail = fts.Where(x => x.SummaryOrDetail == "Detail").Select(x => x.CategoryCode).ToHashSet();
                // Only summary codes without details fail. With summary {A,B} and detail {B,C}
                // the result is {A}.
                codesInSummary.ExceptWith(codesInDetail);
                // When every summary code has a detail, the joined string is empty and the next
                // filter drops the group.
                return (fts.Key.Period, fts.Key.Category, codesInSummary.StringJoin(","));
            })
            .Where(x => x.Item3.Length > 0)
            .ToArray();
        if (skipped.Any())
        {
            List<string[]> p = skipped.Select(x => new[] { x.Category, x.Period, x.MissingCodes }).ToList();
            _failedAreas.Add($"Accidentally pruned {p.Count} codes");
            errorsToLog.AddRange(p);
            return false;
        }
        return true;
    }

    /// <summary>Validates the specified compiler.</summary>
    /// <param name="compiler">The compiler.</param>
    /// <param name="dealerVehicle">The dealer vehicle.</param>
    /// <returns>True on Success</returns>
    public static bool Validate(ValteFenCompiler compiler, DealerVehicle dealerVehicle)
    {
        // A fresh instance starts with empty _failedAreas and _errorsToLog. Calling the instance
        // Validate twice on one object would append results a second time.
        var di = new DataIntegrity(compiler, dealerVehicle);
        di.Validate();
        return di._failedAreas.Count == 0;
    }

    /// <summary>Validates this instance.</summary>
    public void Validate()
    {
        // Get all methods marked with the ValidateOrderAttribute, and sort them by Order
        foreach (MethodInfo method in GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic)
                     .Select(m => new
                     {
                         Method = m,
                         Order = m.GetCustomAttribute<ValidateOrderAttribute>()?.Order ?? double.MaxValue
                     })
                     .OrderBy(m => m.Order)
                     .Select(m => m.Method))
        {
            // Only methods returning bool with a single by-ref List<string[]> parameter are run.
            // An out parameter reports as by-ref, so PrintErrorsIfAny and other helpers are
            // skipped.
            if (method.ReturnType == typeof(bool) && method.GetParameters().Length == 1 &&
                method.GetParameters()[0].ParameterType == typeof(List<string[]>).MakeByRefType())
            {
                // Reflection writes the out value back into args[0] once the call returns.
                var args = new object[] { null };
                // On success the check's title and header rows are discarded.
                if ((bool)method.Invoke(this, args)!)
                {
                    continue;
                }

                var errorsToLog = (List<string[]>)args[0]!;
                if (errorsToLog != null)
                {
                    // Rows are appended in check order, so the printed table keeps each failed
                    // check's block together in that order.
                    _errorsToLog.AddRange(errorsToLog.ToArray());
                }
            }
        }

        PrintErrorsIfAny();
    }

    /// <summary>Prints the errors if any.</summary>
    internal void PrintErrorsIfAny()
    {
        if (_errorsToLog.Count > 0)
        {
            // Rows from all failed checks are rendered into one table.
            string errors = ArrayPrinter.GetDataInTableFormat(_errorsToLog);
            // When the details will be printed, the hint about raising the log level is blanked.
            bool enabled = _compiler.ForceLogDataIntegrityDetails || log.IsEnabled(Serilog.Events.LogEventLevel.Verbose);
            // Doubled braces in the interpolated string produce literal {summary} and {warn}
            // placeholders, which Serilog binds to _failedAreas and the hint.
            log.Warning($"Failed Data Integrity Checks\r\n{{summary}}\r\n{{warn}}", _failedAreas,
                enabled ? "" : "Set ValidateDataIntegrity to Verbose for more details");

            // The forced flag prints the full table at Warning whatever the level; otherwise the
            // table is written only when Verbose is enabled.
            if (_compiler.ForceLogDataIntegrityDetails)
            {
                log.Warning($"\r\n{{message}}", errors);
            }
            else
            {
                if (log.IsEnabled(Serilog.Events.LogEventLevel.Verbose))
                {
                    log.Verbose("\r\n{message}", errors);
                }
            }
        }
    }
}
