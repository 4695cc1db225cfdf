/*
 * Renames Category and SubCategory through a case-insensitive old-to-new name table, drops records
 * left without either name, and logs the categories and subcategories found in each period.
 * Standardize is the entry point, and Create builds an instance from Replacement_Category rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValteFen.Compiler.Data;
using Serilog;
using Serilog.Context;
using Precision.Common;

namespace ValteFen.Compiler.Standardizations
{
    public class StandardizeCategoryNames : IStandardization, IJournalAware
    {
        public string[] MustRunBefore => Array.Empty<string>();

        public string[] MustRunAfter => Array.Empty<string>();

        internal Dictionary<string, string> Replacements => categoryReplacements;
        private Dictionary<string, string> categoryReplacements = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Copying into a new OrdinalIgnoreCase dictionary detaches it from the caller's table, and
        /// ToDictionary throws if two keys differ only by case.
        /// </summary>
        public StandardizeCategoryNames(Dictionary<string, string> categoryReplacements) 
            => this.categoryReplacements = categoryReplacements.ToDictionary(x=> x.Key, x=> x.Value, StringComparer.OrdinalIgnoreCase);
        #region Standardize

        readonly ILogger log = Log.ForContext("SourceContext", nameof(StandardizeCategoryNames));

        public ValteFenRecord[] Standardize(ValteFenRecord[] data)
        {
            // ToArray runs the lazy iterator once, so renaming and filtering happen here before
            // the logging reads the results.
            var replacedData = ReplaceBothCategories(data).ToArray();

            // log resualts by grouped by period
            foreach(var group in replacedData.GroupBy(x=> x.Period))
            { 
                using (LogContext.PushProperty("Periods", group.Key))
                {
                    // Within each category, subcategories are de-duplicated before joining, so
                    // Body/Doors, Body/Doors and Body/Trim give one "Body (...)" entry naming
                    // Doors and Trim.
                    var messages = group.GroupBy(x => x.Category).Select(x => x.Key + " (" + x.Select(y => y.SubCategory).ToHashSet().StringJoin(",") + ")").ToArray();
                    log.Information("Categories found: {categories}", messages);
                }
            }

            return replacedData;
        }

        /// <returns>returns the records that contain valid category and subcategory names</returns>
        public IEnumerable<ValteFenRecord> ReplaceBothCategories(ValteFenRecord[] data)
        {
            // Every record is renamed in place, including those then dropped, and a table entry
            // mapping a name to null removes the records with that name.
            foreach (var item in data)
            {
                ReplaceBothCategories(item);
                if (item.Category != null && item.SubCategory != null)
                    yield return item;
            }
        }

        public void ReplaceBothCategories(ValteFenRecord f)
        {
            f.Category = GetReplacmentCategory(f.Category);
            f.SubCategory = GetReplacmentCategory(f.SubCategory);
        }

        public string? GetReplacmentCategory(string? valteFenCategoryName)
        {
            // Lookups ignore case: with key "Body", both "BODY" and "body" are replaced, while
            // unknown names pass through unchanged.
            if (valteFenCategoryName == null)
                return null;
            else if (categoryReplacements.TryGetValue(valteFenCategoryName, out string newName))
                return newName;
            else // category name not found in the replacement cache 
                return valteFenCategoryName; // remains the same
        }

        public static StandardizeCategoryNames Create(Replacement_Category[] replacements, string vehicleName)
        {
            // ToDictionary throws on a null OldCategoryName or on names repeated ignoring case.
            return new StandardizeCategoryNames(replacements.ToDictionary(x => x.OldCategoryName, x => x.NewCategoryName, StringComparer.OrdinalIgnoreCase));
        }

        #endregion Standardize
    }
}
