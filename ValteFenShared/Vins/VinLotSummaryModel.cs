/*
 * Models for a dealer lot summary. Mappings become categories, each naming a VinDetail property,
 * with groups of ConcepCode values inside them. AddLotEntries filters VIN details into VinLotEntry
 * values and offers every entry to every category. Each category counts the entries that have a
 * value for its property and files them under matching groups, creating a group when none matches.
 */
using Fatr.Jobs;
using Precision.Common;
using Precision.Common.Data;

namespace ValteFenShared.Vins
{
	public class VinLotSummary
	{
		public string DealerID { get; set; }
		public string Category { get; set; }
		public string GroupName { get; set; }

		public string InStock { get; set; }
		public string Scheduled { get; set; }
		public string InTransit { get; set; }
		public string Total { get; set; }
		public string MixPercentage { get; set; }
	}

	public class VinLotSummaryMapping
	{
		public string Category { get; set; }
		public string ConcepCode { get; set; }
		public string GroupName { get; set; }
		public string ParentGroupName { get; set; }
	}

	public class VinLotCategory
	{
		public string Category { get; init; }
		public int Count { get; set; }
		public List<Group> Groups { get; init; }

		/// <summary>
		/// This is a lazy iterator that builds new objects on each enumeration. Groups filled by
		/// AddToGroup survive only in a materialised result, such as the array the builder keeps.
		/// </summary>
		public static IEnumerable<VinLotCategory> Transform(VinLotSummaryMapping[] mappings)
		{
			var byCategory = mappings.GroupBy(x => x.Category);

			foreach (var item in byCategory)
			{
				var category = new VinLotCategory()
				{
					Category = item.Key,
					Groups = item
					.GroupBy(x => x.GroupName)
					.Select(x => new Group(x.Key, x.Select(c => c.ConcepCode).ToArray()))
					.ToList()
				};

				yield return category;
			}
		}

		public void AddToGroup(VinLotEntry entry)
		{
			var concepCode = entry.GetConcepCode(this.Category);
			// Entries with no value for this category are neither counted nor grouped.
			if (concepCode.IsNullOrEmpty()) { return; }

			this.Count++;

			bool added = false;
			// An entry joins every group that lists its code, so it can land in several; matching
			// is case-sensitive.
			foreach (var group in Groups)
			{
				if (group.ConcepCodes.Contains(concepCode))
				{
					group.Entries.Add(entry);
					added = true;
				}
			}

			// For example, in category Color with no group listing "Red", a new group named "Red"
			// is created, and later "Red" entries join it.
			if (!added)
			{
				var newGroup = new Group(concepCode, concepCode);
				newGroup.Entries.Add(entry);
				Groups.Add(newGroup);
			}
		}

		public class Group
		{
			public readonly string GroupName;
			public readonly string[] ConcepCodes;
			public List<VinLotEntry> Entries { get; set; } = new List<VinLotEntry>();

			public Group(string name, params string[] concepCodes)
			{
				GroupName = name;
				ConcepCodes = concepCodes.ToArray();
			}
		}
	}

	public struct VinLotEntry
	{
		public readonly bool IsInStock;
		public readonly bool IsInTransit;
		public readonly bool IsScheduled;


		private static HashSet<string> InTransit = new HashSet<string>(new[] { "Shipped", "Produced" }, StringComparer.OrdinalIgnoreCase);
		private static HashSet<string> ignore = new HashSet<string>(new[] { "Sold", "Traded Out" }, StringComparer.OrdinalIgnoreCase);
		private readonly VinDetail vin;


		public VinLotEntry(VinDetail vin)
		{
			this.vin = vin;

			// A null status counts as empty, so all three flags are false.
			var status = vin.Status ?? string.Empty;
			IsInStock = status.Equals("Stock", StringComparison.OrdinalIgnoreCase);
			IsInTransit = InTransit.Contains(status);
			IsScheduled = status.Equals("Scheduled", StringComparison.OrdinalIgnoreCase);
		}

		// category is the property name of the vin detail.
		public string GetConcepCode(string category)
		{
			// Throws KeyNotFoundException when category is not a VinDetail property name; a null
			// property value yields an empty string.
			return VinConfigurationCollection.Properties[category].GetValue(this.vin)?.ToString() ?? string.Empty;
		}

		public static bool UseVinForLotSummary(VinDetail vin)
		{
			if (ignore.Contains(vin.Status)) { return false; }
			if ("Stock".Equals(vin.OrderType, StringComparison.OrdinalIgnoreCase)) { return true; }
			// Int32.Parse throws on a missing or non-numeric DaysOnLot. For Retail, 15 days
			// qualifies and 14 does not.
			if ("Retail".Equals(vin.OrderType, StringComparison.OrdinalIgnoreCase) && Int32.Parse(vin.DaysOnLot) > 14) { return true; }
			return false;
		}
	}

	public static class VinLotExtensions
	{
		public static VinLotCategory[] AddLotEntries(this VinLotCategory[] categories, VinDetail[] vinDetails)
		{
			var entries = vinDetails.Where(VinLotEntry.UseVinForLotSummary).Select(x=> new VinLotEntry(x)).ToArray();

			foreach (var item in categories)
			{
				// summarize into concepCodes.
				entries.ForEach(x => item.AddToGroup(x));

			}

			return categories;
		}


	}
}
