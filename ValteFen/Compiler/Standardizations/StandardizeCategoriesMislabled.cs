/*
 * Relabels a record as "Entity" or "Powertrain" when its category or subcategory code has one of
 * two fixed shapes. The previous name is recorded as a ChangedCategory attribute, and each
 * distinct rename is logged once per batch. Category and subcategory are checked independently, so
 * one record can have both changed.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using ValteFen.Compiler.Data;
using Serilog;

namespace ValteFen.Compiler.Standardizations
{
    public class StandardizeCategoriesMislabled : IStandardization, IJournalAware
    {
        public string[] MustRunBefore => Array.Empty<string>();

        /// <summary>
        /// Running after StandardizeCategoryNames keeps the labels set here from being remapped by
        /// that step's replacement table.
        /// </summary>
        public string[] MustRunAfter =>
            new string[] {
                nameof(StandardizeSetConcepCodes),
                nameof(StandardizeIYST),
                nameof(StandardizeCategoryNames),
                };

        public static readonly Regex isEntityRegex = new Regex("\\w{3}.\\w\\/\\w");
        public static readonly Regex isPowertrainRegex = new Regex("^\\w\\/\\w");

        readonly ILogger log = Log.ForContext("SourceContext", nameof(StandardizeCategoriesMislabled));

        public ValteFenRecord[] Standardize(ValteFenRecord[] valteFens)
        {
            var logString = new HashSet<string>();

            foreach(var ft in valteFens)
            {
                // Entity codes are upper-case letter, digit, letter or digit, dot, one character,
                // slash, one character, with an optional "|" and letter: "A1B.C/D" and "A1B.C/D|E"
                // match, "a1b.c/d" does not. Regex.IsMatch throws on a null CategoryCode, so codes
                // must be set.
                if (ft.Category != "Entity" && Regex.IsMatch(ft.CategoryCode, "^[A-Z][0-9][A-Z0-9]\\.[A-Z0-9]\\/[A-Z0-9](\\|[A-Z])?$"))
                {
                    logString.Add($"{ft.Category}+ => Entity+");
                    // Appended before the assignment so the attribute holds the old name.
                    Attributes.AppendAttribute(ft, Attributes.ChangedCategory, ft.Category);

                    ft.Category = "Entity";
                }
                else if (ft.Category != "Powertrain" && Regex.IsMatch(ft.CategoryCode, "^[A-Z0-9]\\/[A-Z0-9](\\|[A-Z])?$"))
                {
                    logString.Add($"{ft.Category}+ => Powertrain+");
                    Attributes.AppendAttribute(ft, Attributes.ChangedCategory, ft.Category);

                    ft.Category = "Powertrain";
                }

                // Subcategories are tested against SubCategoryCode with the same two shapes, e.g.
                // "4/B" or "4/B|C" for Powertrain. The message uses ft.Category, which may already
                // hold the new label from above.
                if (ft.SubCategory != "Entity" && Regex.IsMatch(ft.SubCategoryCode, "^[A-Z][0-9][A-Z0-9]\\.[A-Z0-9]\\/[A-Z0-9](\\|[A-Z])?$"))
                {
                    logString.Add($"{ft.Category}+{ft.SubCategory} => {ft.Category}+{"Entity"}");
                    Attributes.AppendAttribute(ft, Attributes.ChangedCategory, ft.SubCategory);

                    ft.SubCategory = "Entity";
                }
                else if (ft.SubCategory != "Powertrain" && Regex.IsMatch(ft.SubCategoryCode, "^[A-Z0-9]\\/[A-Z0-9](\\|[A-Z])?$"))
                {
                    logString.Add($"{ft.Category}+{ft.SubCategory} => {ft.Category}+{"Powertrain"}");
                    Attributes.AppendAttribute(ft, Attributes.ChangedCategory, ft.SubCategory);

                    ft.SubCategory = "Powertrain";
                }
            }

            log.Information("Renamed Categories or SubCategories: {data}", logString);

            // Records are changed in place, and the same array comes back.
            return valteFens;
        }
    }
}
