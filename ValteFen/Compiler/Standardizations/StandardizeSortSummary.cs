/*
 * Fills the category, custom, upperbound and lowerbound sort keys on summary records in that
 * order, changing the records in place and returning the same array.
 */
using ValteFen.Compiler.Data;
using Precision.Common;

namespace ValteFen.Compiler.Standardizations;

public class StandardizeSortSummary: IStandardization, IJournalAware
{
	private readonly ValteFenCategorySort[] _sortBy;
	private readonly CustomOrderGuide[] _ogSort;
	private readonly HashSet<string> _codesToExclude;

	public StandardizeSortSummary(ValteFenCategorySort[] sorts, CodesToExcludeFromBodySummary_Region codesToIgnore, CustomOrderGuide[] og)
	{
		_sortBy = sorts;
		_codesToExclude = codesToIgnore.BodyCodes;
		// Keeps only order-guide entries with no subcategory code, so custom sorts apply at the
		// category level.
		_ogSort = og.Where(x => x.SubCategoryCode.IsNullOrEmpty()).ToArray();
	}


	public string[] MustRunBefore => Array.Empty<string>();
	public string[] MustRunAfter => Array.Empty<string>();

	public ValteFenRecord[] Standardize(ValteFenRecord[] valteFens)
	{
		AddCategorySort(valteFens);
		AddUpperboundSort(valteFens);
		AddLowerboundSort(valteFens);
		return valteFens;
	}

	public void AddCategorySort(ValteFenRecord[] valteFens)
	{
		foreach (var c in valteFens.GroupBy(x => x.Category))
		{
			var catSort = _sortBy.GetSummarySort(c.Key);
			c.ForEach(x => x.Sorts.Set(Sorting.Position.CategorySort, catSort));
		}
	}

	public void AddUpperboundSort(ValteFenRecord[] valteFens)
	{
		valteFens.JoinWithCustomOrderGuideUsingSubCategory(_ogSort)
			.ForEach(x => x.ValteFen.Sorts.Set(Sorting.Position.CustomSort, x.Sort));
		
		// Rows whose category code is in the excluded body codes all get the same fixed Upperbound
		// value "zzz".
		valteFens
			.Where(x => _codesToExclude.Contains(x.CategoryCode))
			.ForEach(x => x.Sorts.Set(Sorting.Position.Upperbound, "zzz"));
	}

	public static void AddLowerboundSort(ValteFenRecord[] valteFenRecords)
	{
		// Grouping by both FamilySegment and Category restarts the numbering at 000 for each pair.
		var grouped = valteFenRecords.GroupBy(x => new { x.FamilySegment, x.Category });
		foreach (var c in grouped)
		{
			// The position is padded to three digits, so index 7 becomes "007" and string order
			// matches numeric order up to 999. Consume enumerates the chain so that the Set calls
			// run.
			c.ToArray().OrderUsingCustomSummaryLogic(c.Key.Category).Select((x, index) => new { index, ft = x })
				.ForEach(x => x.ft.Sorts.Set(Sorting.Position.Lowerbound, $"{x.index:000}"))
				.Consume();
		}
	}
}
