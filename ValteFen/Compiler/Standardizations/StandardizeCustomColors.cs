/*
 * Colours report rows in a fixed order of passes over the same record array. Order-guide colours
 * come first, then foreground attributes for combined-period rows, then alternating "ALTLINE"
 * shading for BodyPep summaries, entity rows and ignored body codes. The BodyPep and entity passes
 * only touch rows whose colour is still unset (or white, for entities), so a colour set earlier
 * wins. The last pass overwrites any colour on the ignored body summaries. The nested struct gives
 * vehicle/country pairs value equality for de-duplication.
 */
using ValteFen.Compiler.Data;
using Precision.Common;

namespace ValteFen.Compiler.Standardizations
{
    public class StandardizeCustomColors : IStandardization, IJournalAware
    {
        private readonly CustomOrderGuide[] _customOrderGuide;
        private readonly string[] _bodyCodesToIgnore;
        public string[] MustRunBefore => Array.Empty<string>();

        public string[] MustRunAfter => new[] { nameof(StandardizeSortBroker), nameof(StandardizeIYST), nameof(StandardizeSetConcepCodes) };

        public StandardizeCustomColors(CustomOrderGuide[] og, CodesToExcludeFromBodySummary_Region bodyCodesToIgnore)
        {
            _customOrderGuide = og;
            _bodyCodesToIgnore = bodyCodesToIgnore.BodyCodes.ToArray();
        }
        public ValteFenRecord[] Standardize(ValteFenRecord[] data)
        {
            UpdateOrderGuideRowColor(data);
            UpdateCombinedRowColors(data);
            UpdateBodyPepSummaryAltRows(data);
            UpdateEntityAltRows(data);
            UpdateBodySummaryAltRows(data, _bodyCodesToIgnore);

            return data;
        }

        public void UpdateOrderGuideRowColor(ValteFenRecord[] valteFens)
        {
            var joined = valteFens.JoinWithCustomOrderGuideUsingSubCategory(_customOrderGuide);

            // Paint and Trim rows are left alone; for the rest, an unmatched row gets its own
            // colour back, so only matched rows change.
            joined
                .Where(x => x.ValteFen.SubCategory is not ("Paint" or "Trim"))
                .ForEach(c => c.ValteFen.CustomRowColor = c.HtmlColor);
        }

        public void UpdateCombinedRowColors(ValteFenRecord[] valteFens)
        {
            // Counts below 3 qualify, including 0. A count of exactly 1 gives COMBINED_PVS, and
            // any other qualifying count gives COMBINED_CUR. Rows already tagged IR are skipped.
            valteFens.Where(x => x.Period == "Combined" && x.CombinedUsingPeriods < 3 && !x.HasAttribute(Attributes.IR))
                .ForEach(x => x.AppendAttribute(Attributes.Foreground, x.CombinedUsingPeriods == 1 ? "COMBINED_PVS" : "COMBINED_CUR"));
        }

        public static void UpdateBodyPepSummaryAltRows(ValteFenRecord[] valteFens)
        {
            //odd rows should be a different color
            var bodyPeps = valteFens.Where(x => x.SummaryOrDetail == "Summary"
                                         && x.Category == "BodyPep"
                                         && x.CustomRowColor == null);

            foreach (var g in bodyPeps
                              .GroupBy(x => x.Period))
            {
                // Within a period, rows sorted by CustomSort are bucketed by the code before the
                // first '-', with buckets kept in first-seen order, and every second bucket is
                // shaded. For example, A-1, A-2, B-1, C-1 gives buckets A, B, C, and only B's rows
                // get ALTLINE.
                g.OrderBy(x => x.CustomSort)
                 .GroupBy(x => x.CategoryCode.Split("-").First())
                 .Where((x, index) => index % 2 == 1)
                 .SelectMany(x => x)
                 .ForEach(x => x.CustomRowColor = "ALTLINE");
            }
        }

        public static void UpdateEntityAltRows(ValteFenRecord[] valteFens)
        {
            // Entity rows take the body code from CategoryCode and rows with an Entity
            // sub-category take it from SubCategoryCode, in both cases the part before the first
            // '.'.
            string GetBodyCode(ValteFenRecord x)
            {
                if (x.Category == "Entity")
                {
                    return x.CategoryCode.Split('.').First();
                }
                return x.SubCategoryCode.Split('.').First();
            }

            var entities = valteFens.Where(x => (x.Category == "Entity" || x.SubCategory == "Entity") && (x.CustomRowColor == null || x.CustomRowColor == "#FFFFFF"));

            // Alternation restarts for each combination of period, summary/detail level, category
            // and sub-category, so the shading in one group does not shift another.
            foreach (var g in entities.GroupBy(x => (x.Period, x.SummaryOrDetail, x.Category, x.SubCategory)))
            {
                g.OrderBy(x => x.CustomSort)
                 .GroupBy(GetBodyCode)
                 .Where((x, index) => index % 2 == 1)
                 .SelectMany(x => x)
                 .ForEach(x => x.CustomRowColor = "ALTLINE");
            }
        }

        public static void UpdateBodySummaryAltRows(ValteFenRecord[] valteFens, string[] codesToIgnore)
        {
            var records = valteFens
                .Where(x => x.SummaryOrDetail == "Summary"
                          && x.Category == "Body"
                          && codesToIgnore.Contains(x.CategoryCode, StringComparer.OrdinalIgnoreCase));

            // Sets ALTLINE regardless of any colour already present; the code list is matched
            // ignoring case.
            records.ForEach(x => x.CustomRowColor = "ALTLINE");
        }

        public struct CountryVehicle //for deduping purposes
        {
            public string VehicleName { get; set; }
            public string Country { get; set; }
            public CountryVehicle(string country, string vehicleName)
            {
                Country = country;
                VehicleName = vehicleName;
            }
            public CountryVehicle(DealerVehicle v)
            {
                VehicleName = v.VehicleName;
                Country = v.Country;
            }
            public CountryVehicle(CustomOrderGuide og)
            {
                VehicleName = og.VehicleName;
                Country = og.Country;
            }
            /// <summary>
            /// base.Equals gives value equality with another CountryVehicle whose fields are equal.
            /// Otherwise the object is compared as a DealerVehicle by name and country.
            /// </summary>
            public override readonly bool Equals(object obj) //These are required for DISTINCT 
            {
                if (base.Equals(obj))
                {
                    return true;
                }
                var other = obj as DealerVehicle;
                return other != null && other.VehicleName == this.VehicleName && other.Country == this.Country;
            }
            public override readonly int GetHashCode()
            {
                // Combines the two field hashes using 17 and 23; a null field adds 0.
                var result = 17;
                result = result * 23 + (VehicleName?.GetHashCode() ?? 0);
                result = result * 23 + (Country?.GetHashCode() ?? 0);
                return result;
            }
            public static bool operator ==(CountryVehicle left, CountryVehicle right)
            {
               return left.Equals(right);
            }
            public static bool operator !=(CountryVehicle left, CountryVehicle right)
            {
                return !(left == right);
            }
        }
    }
}
