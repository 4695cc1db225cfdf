/*
 * Stamps each record with the ID of its family segment total from the journal, looked up by
 * segment for the vehicle named on the first record. Summary records whose category code is among
 * the excluded body codes get -1 and lose their target mix and heat values. Records whose segment
 * has no total get -2. Records are changed in place, and the same array is returned.
 */
using ValteFen.Compiler.Data;
using ValteFen.Compiler.Standardizations;
using Precision.Common;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValteFen.Compiler.Fabrication
{
	/// <summary>
	/// Applies the <see cref="ValteFen_FamilySegmentTotal.SegmentTotalID"/> to a collection of records
	/// </summary>
	public class StandardizeFamilySegmentIndex : IStandardization, IJournalAware
	{
		private readonly ILogger log;
		private readonly string[] _bodyCodesToIgnore;
		private readonly Journal _journal;

		public string[] MustRunBefore => Array.Empty<string>();

		public string[] MustRunAfter => new string[]
		{
			"FabricateFamilySegmentTotals",
		};

		public StandardizeFamilySegmentIndex(
			CodesToExcludeFromBodySummary_Region bodyCodesToIgnore,
			Journal journal
			)
		{
			this._bodyCodesToIgnore = bodyCodesToIgnore.BodyCodes.ToArray();
			this._journal = journal;
		}

		public ValteFenRecord[] Standardize(ValteFenRecord[] records)
		{
			SetFamilySegmentIndex(records, _journal.FamilyTotals);
			return records;
		}

		public void SetFamilySegmentIndex(
			ValteFenRecord[] source,
			IReadOnlyList<ValteFen_FamilySegmentTotal> ftTotals)
		{
			if (source.None())
			{
				return;
			}

			// Built only from the first record's vehicle; the Dictionary constructor throws if
			// that vehicle has two totals with the same segment.
			var totalsForVehicle = new Dictionary<string, int>(ftTotals.Where(x => x.VehicleName == source.First().VehicleName).Select(x => new KeyValuePair<string, int>(x.FamilySegment, x.SegmentTotalID)));

			var ftsBySegments = source.GroupBy(x => x.FamilySegment);
			foreach (var ftsBySegment in ftsBySegments)
			{
				// The vehicle-filtered map above, so a segment of another vehicle never supplies the ID.
				int? thisSegment = ftsBySegment.Key != null && totalsForVehicle.TryGetValue(ftsBySegment.Key, out var segmentTotalID) ? segmentTotalID : null;
				foreach (var ft in ftsBySegment)
				{
					if (
						_bodyCodesToIgnore.Contains(ft.CategoryCode)
						&& ft.SummaryOrDetail == "Summary"
						)
					{
						ft.FamilySegmentTotalIndex = -1;
						ft.TargetMix = null;
						ft.MarketArea_Heat = null;
						continue;
					}
					// A null segment key, or one absent from the map, yields -2.
					ft.FamilySegmentTotalIndex = thisSegment ?? -2;
				}
			}
		}
	}
}
