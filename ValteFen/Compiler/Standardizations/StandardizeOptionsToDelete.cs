/*
 * Filters out records whose sub-category description starts with "Less", along with records
 * matched by a per-vehicle delete rule. Records pass through a lazy iterator that Standardize
 * drains with ToArray. Only during that draining is the set of matched descriptions reset and
 * filled, and the count is logged after the last record.
 */
using ValteFen.Compiler.Data;
using Serilog;

namespace ValteFen.Compiler.Standardizations
{
    public class StandardizeOptionsToDelete : IStandardization, IJournalAware
    {
        public string[] MustRunAfter => new[] { nameof(StandardizeIYST), nameof(StandardizeSetConcepCodes) };
        public string[] MustRunBefore => Array.Empty<string>();
        private ILogger log = Serilog.Log.ForContext("SourceContext", nameof(StandardizeOptionsToDelete));
        private Dictionary<string, Replacement_OptionsToDelete[]> OptionsToDelete;

        public HashSet<string> deletedCodes = new HashSet<string>();


        public StandardizeOptionsToDelete(Replacement_OptionsToDelete[] data)
        {
            // Rules are bucketed by vehicle name, so each record checks only its own vehicle's
            // rules, and lookups ignore case.
            this.OptionsToDelete = data.GroupBy(x => x.Vehicle).ToDictionary(x => x.Key, x => x.ToArray(), StringComparer.OrdinalIgnoreCase);
        }

        public ValteFenRecord[] Standardize(ValteFenRecord[] data)
        {
            return StandardizeInt(data).ToArray();
        }

        public IEnumerable<ValteFenRecord> StandardizeInt(ValteFenRecord[] data)
        {
            this.deletedCodes = new HashSet<string>();
            foreach (var d in data)
            {
                if (IsLessDescription(d.SubCategoryDescription))
                {
                    continue;
                }
                if (ShouldRemoveRecord(d))
                {
                    continue;
                }
                yield return d;
            }
            if (deletedCodes.Count > 0)
            {
                log.Information("Removed {count} records from ValteFen", deletedCodes.Count);
            }
        }

        public bool ShouldRemoveRecord(ValteFenRecord f)
        {
            // Only the part before the first '|' names the vehicle, so "Van|Long" looks up "Van".
            string vehicleName = f.VehicleName.Split('|').First();
            if (!OptionsToDelete.ContainsKey(vehicleName))
            {
                return false;
            }

            // A rule with no DeleteForPepOrBC removes its description for every category code;
            // otherwise the record's CategoryCode must match too, ignoring case.
            var foundOption = OptionsToDelete[vehicleName].Where(r => r.SubCategoryDescription.Equals(f.SubCategoryDescription, StringComparison.OrdinalIgnoreCase) && (r.DeleteForPepOrBC == null || r.DeleteForPepOrBC.Equals(f.CategoryCode, StringComparison.OrdinalIgnoreCase)))
                    .FirstOrDefault();

            if (foundOption == null)
            {
                return false;
            }

            // This is a set, so several records removed by the same description count once.
            deletedCodes.Add(foundOption.SubCategoryDescription);

            return true;
        }

        public bool IsLessDescription(string? subCategoryDescription)
        {
            if (subCategoryDescription.StartsWith("Less", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return false;
        }
    }
}
