/*
 * Fills missing category and subcategory codes by parsing codes out of description text with a
 * regex, then builds BodyPep codes from a parenthesised part and a pep part. Standardize fills
 * category codes, then subcategory codes, then runs FixBodyPeps on BodyPep rows still without a
 * code together with all Pep rows, and finally turns remaining null codes into empty strings. Each
 * fill step tags the record with StandardizeCode, adding Failed when nothing usable was found.
 * Records are updated in place, and FixNotApplicables is not called from Standardize.
 */
#nullable enable
using System;
using System.Linq;
using System.Text.RegularExpressions;
using ValteFen.Compiler.Data;
using Precision.Common;

namespace ValteFen.Compiler.Standardizations
{
    public class StandardizeSetConcepCodes : IStandardization, IJournalAware
    {
        public string[] MustRunBefore => new string[] { };

        public string[] MustRunAfter => new string[] { "StandardizeIYST", "StandardizeCategoryNames" };

        public ValteFenRecord[] Standardize(ValteFenRecord[] data)
        {
            // Empty codes pass this filter but SetCategoryCodes only parses null ones, so a row
            // with an empty code is left as it is there.
            ValteFenRecord[] toFill = data
                .Where(x => x.CategoryCode.IsNullOrEmpty() &&
                    !Attributes.HasAttribute(x, Attributes.IYST_NoCode, "Category"))
                .ToArray();

            SetCategoryCodes(toFill);

            ValteFenRecord[] subcatToFill = data
                .Where(x => x.SubCategoryCode.IsNullOrEmpty() &&
                            !Attributes.HasAttribute(x, Attributes.IYST_NoCode, "SubCategory"))
                .ToArray();

            SetSubCategoryCodes(subcatToFill);

            // A successful BodyPep parse in SetCategoryCodes always yields a non-empty string
            // containing "-", so only rows that failed to parse or started with an empty code are
            // left here.
            ValteFenRecord[] bodyPeps = toFill
                .Where(x => x.Category == "BodyPep" && x.CategoryCode.IsNullOrEmpty())
                .ToArray();

            // Runs after subcategory codes are set, since the pep lookup reads CategoryCode of Pep
            // rows, which are handed in with the BodyPep rows.
            FixBodyPeps(bodyPeps.Concat(data.Where(x => x.Category == "Pep")).ToArray());

            // So we don't get a weird null pointer exception on records that changed from N/A
            foreach (ValteFenRecord record in data)
            {
                // ??= only replaces null, so codes set by the steps above are kept.
                record.CategoryCode ??= string.Empty;
                record.SubCategoryCode ??= string.Empty;
            }

            return data;
        }

        public static void SetSubCategoryCodes(ValteFenRecord[] valteFens)
        {
            foreach (ValteFenRecord valteFen in valteFens)
            {
                // Without "Pep" as SubCategory, Code takes the paren match first, then pep, then
                // other; for example "Item (AB12) 123A" gives "AB12".
                ParsedCode pc = new ParsedCode(valteFen.SubCategoryDescription);
                if (pc.ValueFound)
                {
                    // When SubCategory is "Pep" but only a paren or other part matched, pc.Pep is
                    // null, so the code stays null while StandardizeCode is recorded without
                    // Failed.
                    valteFen.SubCategoryCode = valteFen.SubCategory == "Pep" ? pc.Pep : pc.Code;
                    Attributes.AppendAttribute(valteFen, Attributes.StandardizeCode);
                }
                else
                {
                    Attributes.AppendAttribute(valteFen, Attributes.StandardizeCode, Attributes.Failed);
                }
            }
        }

        public static void SetCategoryCodes(ValteFenRecord[] valteFens)
        {
            foreach (ValteFenRecord valteFen in valteFens)
            {
                // Only null codes are parsed; an empty string is left untouched.
                if (valteFen.CategoryCode is null)
                {
                    ParsedCode pc = new ParsedCode(valteFen.CategoryDescription);
                    if (pc.ValueFound)
                    {
                        // For BodyPep, "(AB) 123A" gives "AB-123A", and a description with only
                        // "123A" gives "-123A" because a null part concatenates as empty.
                        valteFen.CategoryCode = valteFen.Category switch
                        {
                            "Pep" => pc.Pep,
                            "BodyPep" => pc.BodyPep,
                            _ => pc.Code
                        };
                        Attributes.AppendAttribute(valteFen, Attributes.StandardizeCode);
                    }
                    else
                    {
                        Attributes.AppendAttribute(valteFen, Attributes.StandardizeCode, Attributes.Failed);
                    }
                }
            }
        }

        public static void FixBodyPeps(ValteFenRecord[] data)
        {
            // Only BodyPep rows with an empty code are processed; Pep rows in the input serve only
            // as lookup data for TryFindPepUsingDescription.
            foreach (ValteFenRecord td in data.Where(x => x.Category == "BodyPep" && x.CategoryCode.IsNullOrEmpty()).ToArray())
            {
                ParsedCode pc = new ParsedCode(td.CategoryDescription);
                if (pc.ValueFound)
                {
                    if (pc.InParens is null)
                    {
                        // This branch appends no success attribute, and a code such as "-123A"
                        // later fails the two-part check, as does "-" when no pep was found.
                        td.CategoryCode = "-" + pc.Pep;
                    }
                    else
                    {
                        // A paren part without a pep is completed from a uniquely matching Pep
                        // row; for example "(AB)" and one Pep row coded "123A" give "AB-123A". If
                        // no unique row is found, the else branch gives "AB-", which the check
                        // below marks Failed after StandardizeCode has already been appended.
                        if (pc.Pep is null && TryFindPepUsingDescription(data, td.CategoryDescription, out string? pep))
                        {
                            td.CategoryCode = pc.InParens + "-" + pep;
                            Attributes.AppendAttribute(td, Attributes.StandardizeCode);
                        }
                        else
                        {
                            td.CategoryCode = pc.InParens + "-" + pc.Pep;
                            Attributes.AppendAttribute(td, Attributes.StandardizeCode);
                        }
                    }
                }
                // Failed means no code at all, or fewer than two non-empty parts around the
                // hyphens.
                if (td.CategoryCode.IsNullOrEmpty())
                {
                    Attributes.AppendAttribute(td, Attributes.StandardizeCode, Attributes.Failed);
                }
                else if (td.CategoryCode.Split("-", StringSplitOptions.RemoveEmptyEntries).Length < 2)
                {
                    Attributes.AppendAttribute(td, Attributes.StandardizeCode, Attributes.Failed);
                }
            }
        }

        /// <summary>
        /// Matching Pep rows are grouped by CategoryCode so repeats of one code count once; for
        /// example codes "123A", "123A" and "124B" give two distinct values and the method returns
        /// false. A single group whose code is null also returns false.
        /// </summary>
        public static bool TryFindPepUsingDescription(ValteFenRecord[] valteFens, string description, out string? code)
        {
            code = null;
            string[] addPeps = valteFens
                .Where(x => x.Category == "Pep" && x.SubCategoryDescription == description)
                .GroupBy(x => x.CategoryCode)
                .Select(x => x.First().CategoryCode)
                .ToArray();
            if (addPeps.Length == 1)
            {
                code = addPeps[0];
            }

            return code is not null;
        }

        public static bool FixNotApplicables(ValteFenRecord[] valteFens)
        {
            // Each affected record gets one Muted attribute even when both codes were "N/A"; the
            // return value says whether any record had "N/A".
            ValteFenRecord[] notApplicables = valteFens.Where(x => x.CategoryCode == "N/A" || x.SubCategoryCode == "N/A").ToArray();
            foreach (ValteFenRecord valteFen in notApplicables)
            {
                if (valteFen.CategoryCode == "N/A")
                {
                    valteFen.CategoryCode = string.Empty;
                }

                if (valteFen.SubCategoryCode == "N/A")
                {
                    valteFen.SubCategoryCode = string.Empty;
                }

                Attributes.AppendAttribute(valteFen, Attributes.Foreground, Attributes.Muted);
            }

            return notApplicables.Length > 0;
        }

        /// <summary>
        /// The default value of this struct has all three parts null, so ValueFound is false.
        /// </summary>
        public struct ParsedCode
        {
            public readonly string? InParens = null;
            public readonly string? Pep = null;
            public readonly string? Other = null;

            public ParsedCode(string description)
            {
                // Group "0", the whole match, is also successful, but the name filters below
                // ignore it.
                var groups = concepCodes.Matches(description)
                    .SelectMany(x => x.Groups.Values)
                    .Where(x => x.Success)
                    .ToArray();

                // The last paren match wins while the first pep and other matches win; for example
                // "(AB) x (CD) 123A 124B" gives InParens "CD" and Pep "123A".
                InParens = groups.LastOrDefault(x => x.Name == "paren")?.Value;
                Pep = groups.FirstOrDefault(x => x.Name == "pep")?.Value;
                Other = groups.FirstOrDefault(x => x.Name == "other")?.Value;
            }
            public readonly bool ValueFound => InParens is not null || Pep is not null || Other is not null;
            public readonly string BodyPep => ((InParens ?? Other) + "-" + Pep);
            public readonly string Code => InParens ?? Pep ?? Other ?? string.Empty;

            /// <summary>
            /// pep is three digits and a letter A to D with no word boundary, so "1234A" yields
            /// "234A". other is a whole word of an uppercase letter, a digit and one word
            /// character, and paren is 2 to 10 word characters inside parentheses.
            /// </summary>
            private static Regex concepCodes = new Regex(@"(?<pep>\d{3}[ABCD])|(?:\b(?<other>[A-Z]\d\w)\b)|\((?<paren>\w{2,10})\)");
        }
    }
}
