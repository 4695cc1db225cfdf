/*
 * Marks the Options rows of BodyPep records as read-only when the reframing table given to the
 * constructor lists that option. The constructor groups reframings by Body and Pep joined with a
 * hyphen and merges each group's comma-split Build values into one set. Standardize then looks up
 * each BodyPep Options record by CategoryCode and checks its SubCategoryCode against that set.
 */
#nullable enable
using System.Collections.Generic;
using System.Linq;
using ValteFen.Compiler.Data;

namespace ValteFen.Compiler.Standardizations
{
    // EditMode for reframings
    public class StandardizeRefraimingOptions : IStandardization, IJournalAware
    {
        internal Dictionary<string, HashSet<string>> ControlledOptions { get; private set; }

        public string[] MustRunBefore => new string[] { };

        public string[] MustRunAfter => new string[] { "StandardizeIYST", "StandardizeSetConcepCodes" };

        public StandardizeRefraimingOptions(InventoryReframing[] reframings)
        {
            // GroupBy merges reframings that share a key, so ToDictionary sees each key once; for
            // example two rows with Body "X", Pep "Y" and Builds "a,b" and "b,c" give key "X-Y"
            // with set {a,b,c}.
            ControlledOptions = reframings
                .GroupBy(x => x.Body + "-" + x.Pep)
                .Select(x => new
                {
                    x.Key,
                    Options = x
                            .SelectMany(a => a.Build.Split(","))
                            .ToHashSet()
                })
                .ToDictionary(x => x.Key, y => y.Options);
        }

        public ValteFenRecord[] Standardize(ValteFenRecord[] data)
        {
            foreach (ValteFenRecord record in data)
            {
                HashSet<string>? ro;
                // The dictionary and set use default string equality, so the codes must match
                // exactly and with the same case; a record whose CategoryCode has no entry is left
                // unchanged.
                if (record.Category == "BodyPep" &&
                    record.SubCategory == "Options" &&
                    ControlledOptions.TryGetValue(record.CategoryCode, out ro) &&
                    ro.Contains(record.SubCategoryCode))
                {
                    Attributes.AppendAttribute(record, Attributes.ReadOnly, "IrControlled");
                }
            }

            // Records are changed in place and the same array is returned.
            return data;
        }
    }
}
