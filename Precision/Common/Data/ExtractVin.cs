/*
 * Holds one vehicle record read from an extract, with its option features kept as a set. Two
 * records are equal when their VINs match, whatever the other fields hold. Two features are equal
 * when both name and code match, so sets of either type collapse duplicates on those keys.
 */
using System;
using System.Collections.Generic;

namespace Precision.Common.Data
{
    public class ExtractVin
    {
        public string FileName { get; set; } = string.Empty;
        public string Vehicle { get; set; } = string.Empty;
        public string DealerCode { get; set; } = string.Empty;
        public string VIN { get; set; } = string.Empty;
        public DateTime CreatedDateTime { get; set; }
        public int ModelYear { get; set; }
        public string OrderType { get; set; }
        public string CatalogCode { get; set; }
        public string Status { get; set; }
        public string Body { get; set; }
        public string EquipmentGroup { get; set; }
        public string Engine { get; set; }
        public string Paint { get; set; }
        public string Trim { get; set; }
        public string Wheelbase{ get; set; }
        public int DaysOnLot { get; set; }
        public int? DaysAgoSold { get; set; }
        public int? AllocationWeek { get; set; }
        public DateTime? ScheduledDate { get; set; }
        public DateTime? ProductionDate { get; set; }
        public DateTime? ShipDate { get; set; }
        public DateTime? ArrivalDate { get; set; }
        public DateTime? SoldDate { get; set; }
        public string PriorDealer { get; set; }
        public string Trade { get; set; }
        public string OrderSource { get; set; }

        /// <summary>
        /// ExtractVinFeature hashes on Feature and Code, so changing either on an item already in
        /// this set leaves it under its old hash; UpdateFeatureNames therefore builds a new set
        /// after renaming.
        /// </summary>
        public HashSet<ExtractVinFeature> Features { get; set; } = new HashSet<ExtractVinFeature>();

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            var vin = obj as ExtractVin;
            // Only the VIN decides equality; DealerCode, Vehicle, dates and features are ignored.
            return vin != null && this.VIN == vin.VIN;
        }

        public override int GetHashCode()
        {
            return VIN.GetHashCode();
        }
    }

    public class ExtractVinFeature
    {
        public ExtractVinFeature() { }
        public ExtractVinFeature(string feature, string code)
        {
            Feature = feature;
            Code = code;
        }

        public string DealerCode { get; set; }
        public string VIN { get; set; }
        public string Feature { get; set; }
        public string Code { get; set; }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            var item = obj as ExtractVinFeature;
            return item != null && Feature == item.Feature && Code == item.Code;
        }
        public override int GetHashCode()
        {
            // The hash is built from the same two fields Equals compares, so equal features share
            // a hash; DealerCode and VIN play no part.
            return (Feature + "_" + Code).GetHashCode();
        }
    }
}
