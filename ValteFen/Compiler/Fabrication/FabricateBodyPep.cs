using System.Diagnostics.CodeAnalysis;
using ValteFen.Compiler.Data;
using ValteFen.Compiler.Standardizations;
using Precision.Common;
using Serilog;
using Serilog.Context;

namespace ValteFen.Compiler.Fabrication;

[SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
public class FabricateBodyPep : IFabricator, IJournalAware
{
    readonly ILogger log = Log.ForContext("SourceContext", "FabricateBodyPep");
    private readonly bool skipBodyPepDetail;

    public FabricateBodyPep(DealerVehicle vehicle)
    {
        skipBodyPepDetail = SkipBodyPepDetail(vehicle);
    }

    /// <summary>
    /// Determine whether to skip the BodyPep detail. This is true when the vehicle is NOT an IR. It is assumed that the
    /// IR plan will provide the 'body pep detail'
    /// </summary>
    /// <returns></returns>
    public static bool SkipBodyPepDetail(DealerVehicle vehicle)
    {
        // Matched against VehicleName ignoring case, so "ranger" and "Ranger" both skip the
        // detail.
        var excludedVehicles = new[] { "F-150", "F SERIES", "RANGER", "MUSTANG" };
        // A vehicle that is not IR skips the detail whatever its name, and a listed name skips it
        // even when it is IR.
        if (!vehicle.IsIR || excludedVehicles.Contains(vehicle.VehicleName, StringComparer.OrdinalIgnoreCase))
        {
            return true;
        }
        return false;
    }

    public string[] MustRunBefore => Array.Empty<string>();
    /// <summary>
    /// Needs the standardized family fields and codes in place before it groups Pep rows by
    /// FamilySegment.
    /// </summary>
    public string[] MustRunAfter => new string[]
    {
        nameof(StandardizeFamilyFields),
        nameof(StandardizeSetConcepCodes),
        nameof(StandardizeIYST)
    };

    /// <summary>
    /// This works off the fact that the Pep table is a (but not perfect) subset of the Body table.
    /// </summary>
    /// <param name="records"></param>
    /// <returns></returns>
    public ValteFenRecord[] CreateRecords(ValteFenRecord[] records)
    {
        var missingBody = records.FindPeriodsWithoutCategory(nameof(ValteFenCategory.BodyPep));
        if (missingBody.Any())
        {
            log.Debug("Found BodyPep data");
        }

        // The skip check comes before the null check, so a skipped vehicle returns empty even for
        // null records.
        if (skipBodyPepDetail)
        {
            log.Debug("Skipping BodyPep detail because this is not an IR vehicle");
            return Array.Empty<ValteFenRecord>();
        }

        if (records == null || records.Length == 0)
        {
            return Array.Empty<ValteFenRecord>();
        }

        var periodsMissingBodyPep = records.FindPeriodsWithoutCategory(nameof(ValteFenCategory.BodyPep));
        if (periodsMissingBodyPep.Any() == false)
        {
            log.Information("Found BodyPep table for Pre and Cur");
            return Array.Empty<ValteFenRecord>();
        }
        log.Warning("Manually creating BodyPep table (using Pep data) for {periods}.", periodsMissingBodyPep);
        // Only rows from periods lacking BodyPep go in, so a period that already has a real
        // BodyPep table is never duplicated.
        return CreateBodyPepUsingPep(records.Where(x => periodsMissingBodyPep.Contains(x.Period)).ToArray())
            .ToArray()
            .SetFamilyFields()
            .SetFingerprint()
            .HandleConflictingRecords()
            .ToArray();
    }

    internal static IEnumerable<ValteFenRecord> CreateBodyPepUsingPep(ValteFenRecord[] records)
    {
        //Pep stores combined info but Body stores the both together so the Pep table is a subset of the Body table.
        //This means that to find the fields we want, we have to find the Pep record and then look up the corresponding body record.
        var recordsGroupedByFamilySegment = records.Where(x => x.Category == nameof(ValteFenCategory.Pep)).GroupBy(x => x.FamilySegment).ToArray();
        foreach (var segmentRecords in recordsGroupedByFamilySegment)
        {
            var bodies = segmentRecords.Where(x => x.SubCategory == nameof(ValteFenCategory.Body)).ToArray();
            var notBodies = segmentRecords.Where(x => x.SubCategory != nameof(ValteFenCategory.Body)).ToArray();
            // Every body is crossed with every non-body row, so a row whose code names no body at
            // all is emitted once per body.
            foreach (var body in bodies)
            {
                foreach (var r in notBodies)
                {
                    if (IsWrongBodyCode(bodies, r.SubCategoryCode, body.SubCategoryCode))
                    {
                        continue;
                    }
                    yield return SetCategoryFields(r, body);
                }
            }
         }
    }

    /// <summary>
    /// Looking for records where the notBodyCode has a body code in it, but not the right one.
    /// </summary>
    /// <param name="bodies"></param>
    /// <param name="notBodyCode"></param>
    /// <param name="bodyCode"></param>
    /// <returns></returns>
    public static bool IsWrongBodyCode(ValteFenRecord[] bodies, string? notBodyCode, string? bodyCode)
    {
        // A missing code on either side counts as a match, so the row is kept for that body.
        if (notBodyCode == null) return false;
        if (bodyCode == null) return false;

        // if bodyCode is in there then this is correct, return false
        if (notBodyCode.Contains(bodyCode)) return false;

        foreach (var b in bodies)
        {
            // Example: bodies "A1" and "B2" with option code "X-B2" is wrong for body "A1" but
            // right for "B2".
            if (b.SubCategoryCode != null && notBodyCode.Contains(b.SubCategoryCode)) return true;
        }
        return false;
    }

    internal static ValteFenRecord SetCategoryFields(ValteFenRecord record, ValteFenRecord body)
    {
        // explict body code and attach the body's category
        var newSubCategoryCode = body.SubCategoryCode + "-" + body.CategoryCode;

        // Returns a copy through "with", so the Pep input record is left unchanged.
        return record with
        {
            // Subcategory is important because the record may not be the same exact subcategory as
            // the body because we are making it up. this way the detail won't look like it is in the body table.
            Category = "BodyPep",
            CategoryCode = newSubCategoryCode,
            CategoryDescription = newSubCategoryCode,
            RawCategoryDescription = null,
            Attributes = record.JoinAttribute(Attributes.IsFake, "1")
        };
    }
}
