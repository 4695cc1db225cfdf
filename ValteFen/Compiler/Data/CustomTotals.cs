/*
 * Defines custom totals configuration rows and the search objects built from them.
 * CreateSearchCriteria groups rows by ConfigID and takes vehicle, title and categories from each
 * group's first row. It adds one child criterion per row, with every comma list split into a
 * trimmed set. CustomTotalsValteFenRecord pairs a parent record with its children and yields one
 * mapping row per child, linked by hash keys.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace ValteFen.Compiler.Data
{
    [Table("ValteFen_CustomTotals_Configuration")]
    public class CustomTotalsConfiguration
    {
        public short ConfigID { get; set; }
        public string VehicleName { get; set; }
        public string FamilyTitle { get; set; }
        public string RowDescription { get; set; }
        public byte RowSort { get; set; }
        public string SearchCategories { get; set; }
        public string SearchCategoryCodes { get; set; }
        public string SearchSubCategoryCodes { get; set; }
    }

    [Table("ValteFen_CustomTotals_Mapping")]
    public class ValteFen_CustomTotalsMapping
    {
        public int DealerID { get; set; }
        public string VehicleName { get; set; }
        public string Period { get; set; }
        public string ParentHashKey { get; set; }
        public string ChildHashKey { get; set; }
    }

    public class CustomTotalsSearch
    {
        public short ConfigID { get; set; }
        public string VehicleName { get; set; }
        public string Title { get; set; }
        public HashSet<string> Categories { get; set; }
        public CustomTotalsChildrenSearchCriteria[] SearchCriteria { get; set; }
    }

    public class CustomTotalsChildrenSearchCriteria
    {
        public string RowDescription { get; set; }
        public byte RowSort { get; set; }
        public HashSet<string> CategoryCodes { get; set; }
        public HashSet<string> SubCategoryCodes { get; set; }
    }

    public class CustomTotalsValteFenRecord
    {
        public ValteFenRecord Parent { get; set; }
        public ValteFenRecord[] Children { get; set; }

        /// <summary>
        /// Lazy iterator that runs only when enumerated. A parent with three children yields three
        /// mappings sharing the parent's dealer, vehicle and period. A null Children throws at
        /// enumeration, not at the call.
        /// </summary>
        public IEnumerable<ValteFen_CustomTotalsMapping> CreateCustomTotalMappings()
        {
            foreach (var child in Children)
            {
                yield return new ValteFen_CustomTotalsMapping
                {
                    DealerID = Parent.DealerID,
                    VehicleName = Parent.VehicleName,
                    Period = Parent.Period,
                    ParentHashKey = Parent.HashKey,
                    ChildHashKey = child.HashKey,
                };
            }
        }
    }

    public static class CustomTotalsExtensions
    {
        public static CustomTotalsSearch[] CreateSearchCriteria(this CustomTotalsConfiguration[] configurations)
        {
            return configurations
                .GroupBy(c => c.ConfigID)
                .Select(g => new { g, first = g.First() })
                .Select(a => new CustomTotalsSearch
                {
                    ConfigID = a.first.ConfigID,
                    VehicleName = a.first.VehicleName,
                    Title = a.first.FamilyTitle,
                    Categories = a.g.First().SearchCategories.SplitToHashSet(),
                    SearchCriteria = a.g.Select(x => new CustomTotalsChildrenSearchCriteria
                    {
                        RowDescription = x.RowDescription,
                        RowSort = x.RowSort,
                        CategoryCodes = x.SearchCategoryCodes.SplitToHashSet(),
                        SubCategoryCodes = x.SearchSubCategoryCodes.SplitToHashSet(),
                    }).ToArray(),
                })
                .ToArray();
        }

        /// <summary>
        /// Example: "A, B,,A" gives {"A","B"}: empty entries are dropped, the rest trimmed, and
        /// duplicates merged. A whitespace-only entry survives the split and becomes "" after
        /// trimming. A null source throws NullReferenceException.
        /// </summary>
        private static HashSet<string> SplitToHashSet(this string source)
        {
            return source
                .Split(",", System.StringSplitOptions.RemoveEmptyEntries)
                .Select(x => x.Trim())
                .ToHashSet();
        }
    }
}
