/*
 * Replaces category and sub-category descriptions that appear in a replacement list, swapping in
 * the new description and its code and stamping the list entry with today's date. Lookups ignore
 * case and spaces. The constructor keys entries by their old value with spaces removed, and each
 * incoming description is stripped the same way before lookup.
 */
using ValteFen.Compiler.Data;
using Precision.Common;

namespace ValteFen.Compiler.Standardizations
{
    public class StandardizeIYST : IStandardization, IJournalAware
    {
        public string[] MustRunBefore => Array.Empty<string>();
        public string[] MustRunAfter => Array.Empty<string>();

        private Dictionary<string, Replacement_IYST>? IYST = new Dictionary<string, Replacement_IYST>(StringComparer.OrdinalIgnoreCase);

        private Replacement_IYST[] IYST_ConcepCodes;

        /// <summary>
        /// When several entries share a key once spaces are removed, the first one wins; for
        /// example, "Body Side" and "BodySide" collide.
        /// </summary>
        public StandardizeIYST(Replacement_IYST[] data)
        {
            //OldValue is complicated. IYST uses " " but ConcepDictionaries don't.

            IYST = data.GroupBy(x => RemoveSpaces(x.OldValue), StringComparer.OrdinalIgnoreCase).ToDictionary(x => x.Key, x => x.First(), StringComparer.OrdinalIgnoreCase);
            IYST_ConcepCodes = data.Where(x => x.OldValue.Length <= 5).ToArray();
        }

        public ValteFenRecord[] Standardize(ValteFenRecord[] data)
        {
            return data.ForEach(ApplyReplacements).ToArray();
        }

        public void ApplyReplacements(ValteFenRecord f)
        {
            Replacement_IYST? item;

            if (TryGetReplacement(f.CategoryDescription, out item))
            {
                item.LastSeenInValteFens = DateTime.Today;
                f.CategoryDescription = item.NewValue;
                f.CategoryCode = item.ConcepCode;

                // A replacement without a code leaves the code null, and the record is then
                // flagged with IYST_NoCode naming the field.
                if (f.CategoryCode == null)
                {
                    f.AppendAttribute(Attributes.IYST_NoCode, "Category");
                }
            }

            // The sub-category is checked on its own, so one record can take two replacements.
            if (TryGetReplacement(f.SubCategoryDescription, out item))
            {
                item.LastSeenInValteFens = DateTime.Today;
                f.SubCategoryDescription = item.NewValue;
                f.SubCategoryCode = item.ConcepCode;
                if (f.SubCategoryCode == null)
                {
                    f.AppendAttribute(Attributes.IYST_NoCode, "SubCategory");
                }
            }
        }


        public bool TryGetReplacement(string value, out Replacement_IYST? replacement)
        {
            replacement = null;
            if (IYST == null || value.IsNullOrEmpty())
            {
                return false;
            }
            if (IYST.TryGetValue(RemoveSpaces(value), out replacement))
            {
                return true;
            }

            return false;
        }

        public static string RemoveSpaces(string value) => value.Replace(" ", "");
    }
}
