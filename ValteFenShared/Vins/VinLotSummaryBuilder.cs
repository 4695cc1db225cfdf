/*
 * Builds lot categories from the summary mappings and files eligible VIN details into their groups
 * by ConcepCode.
 */
using Fatr.Jobs;
using Precision.Common;
using Precision.Common.Data;

namespace ValteFenShared.Vins
{
	internal class VinLotSummaryBuilder
	{

		public VinLotSummary[] CreateLotSummary(VinDetail[] vinDetails, VinLotSummaryMapping[] mappings)
		{
			VinLotCategory[] categories = VinLotCategory.Transform(mappings).ToArray();
			categories.AddLotEntries(vinDetails);

			return Array.Empty<VinLotSummary>();
		}
	}
}
