/*
 * Removes parenthesized text from every record's category and subcategory descriptions, and also
 * offers helpers that strip by parentheses or by a leading code.
 */
using ValteFen.Compiler.Data;
using System.Text.RegularExpressions;

namespace ValteFen.Compiler.Standardizations;

public class StandardizeStripCodeFromDescription : IStandardization, IJournalAware
{
    public string[] MustRunAfter => new[] { "StandardizeIYST" };
    public string[] MustRunBefore => Array.Empty<string>();

    public ValteFenRecord[] Standardize(ValteFenRecord[] valteFens)
    {
        foreach (var row in valteFens)
        {
            // The lazy match removes each bracketed span separately, so "Trim (TR) Red (R)"
            // becomes "Trim  Red".
            row.CategoryDescription = Regex.Replace(row.CategoryDescription, @"\(.*?\)", "").Trim();
            row.SubCategoryDescription = Regex.Replace(row.SubCategoryDescription, @"\(.*?\)", "").Trim();
        }

        return valteFens;
    }

		
	public static string StripCodeUsingParentheses(string description) => Regex.Replace(description, @"\(.*?\)", "").Trim();
	public static string StripCodeIfStartsWith(string code, string description)
	{
		// A description equal to its code is returned unchanged rather than stripped to empty.
		if (code == description)
		{
			return description;
		}

		// The prefix test ignores case, so code "ab1" with "AB1 Blue" gives "Blue".
		if (description.StartsWith(code, StringComparison.OrdinalIgnoreCase))
		{
			return description[code.Length..].Trim();
		}

		return description;
	}
}
