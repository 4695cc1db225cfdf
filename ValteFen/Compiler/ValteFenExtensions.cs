/*
 * Filters arrays of ValteFenRecord by category and sub-category, finds periods that lack a
 * category, and swaps the category and sub-category fields. Results are built with record "with"
 * expressions, so the caller's records are not modified.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValteFen.Compiler.Data;

namespace ValteFen.Compiler
{
    public static class ValteFenExtensions
    {
        public static ValteFenRecord[] FilterByCategoryAndTransposeIfMissing(this ValteFenRecord[] records, string expectedCategory)
        {
            // "with { }" makes new record instances, so the returned array does not share
            // instances with the input.
            var filter = records.Where(x => x.Category == expectedCategory).Select(x => x with { }).ToArray();
            if (filter.Any()) return filter;

            // When no record has the category in Category, the records carrying it as SubCategory
            // are returned with the two field sets swapped. If neither matches, the result is
            // empty.
            return SwapColumns(records.Where(x => x.SubCategory == expectedCategory));
        }

        public static ValteFenRecord[] SelectByCategoryAndSubCategory(this ValteFenRecord[] records, string[] categories, string[] subCategories)
        {
            // A record is kept only when its Category is in categories and its SubCategory is in
            // subCategories. The original instances are returned, not copies.
            return records.Where(x => categories.Contains(x.Category) && subCategories.Contains(x.SubCategory))
                .ToArray();
        }

        internal static string[] FindPeriodsWithoutCategory(this ValteFenRecord[] recordsToSearch, string category)
        {
            // Only periods that appear in the records can be reported. For example, if period A
            // has the category and B does not, the result is ["B"].
            return recordsToSearch.GroupBy(x => x.Period).Where(x => !x.Any(a => a.Category == category)).Select(x => x.Key).ToArray();
        }

        public static ValteFenRecord[] SwapColumns(this IEnumerable<ValteFenRecord> valteFens)
        {
            // Name, description and code are exchanged between category and sub-category, and
            // every other property is copied unchanged.
            return valteFens
                .Select(f => f with
                {
                    Category = f.SubCategory,
                    CategoryDescription = f.SubCategoryDescription,
                    CategoryCode = f.SubCategoryCode,

                    SubCategory = f.Category,
                    SubCategoryDescription = f.CategoryDescription,
                    SubCategoryCode = f.CategoryCode
                })
                .ToArray();
        }
    }
}
