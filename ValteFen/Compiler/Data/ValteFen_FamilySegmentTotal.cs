/*
 * Holds one vehicle family segment's dealer inventory and sales totals for a period, with optional
 * market and region totals.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace ValteFen.Compiler.Data
{
    public class ValteFen_FamilySegmentTotal
    {
        public short DealerID { get; set; }
        public string VehicleName { get; set; }
        public string FamilySegment { get; set; }
        public short SegmentTotalID { get; set; }

        public short DealerInventoryTotal { get; set; }

        public short DealerSalesTotal { get; set; }

        /// <summary>
        /// Market and region totals are nullable, unlike the dealer totals. All counts are short,
        /// so the largest value is 32767.
        /// </summary>
        public short? MarketInventoryTotal { get; set; }

        public short? MarketSalesTotal { get; set; }

        public short? RegionInventoryTotal { get; set; }

        public short? RegionSalesTotal { get; set; }

        public string Period { get; set; }
    }
}
