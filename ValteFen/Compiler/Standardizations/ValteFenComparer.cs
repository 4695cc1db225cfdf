/*
 * Decides when two ValteFenRecord objects count as the same by comparing their key, text and
 * numeric fields one by one, and derives a hash code from nearly the same fields. Equals and
 * GetHashCode share no state; they only have to agree, so that records Equals treats as equal get
 * the same hash. GetHashCode reads every field Equals compares except CombinedUsingPeriods, which
 * keeps that agreement while letting records that differ only there share a hash and be told apart
 * by Equals.
 */
using System.Collections.Generic;
using ValteFen.Compiler.Data;

namespace ValteFen.Compiler.Standardizations
{
    /// <summary>
    /// As an IEqualityComparer it can be handed to LINQ Distinct, a HashSet or a Dictionary, which
    /// call GetHashCode first and Equals only on records whose hashes match.
    /// </summary>
    public class ValteFenComparer : IEqualityComparer<ValteFenRecord>
    {
        /// <summary>
        /// Returns true only when every field listed below matches between the two records.
        /// </summary>
        public bool Equals(ValteFenRecord x, ValteFenRecord y)
        {
            if (x == null || y == null)
            {
                return false;
            }

            // Each field is compared with ==, so a field that is null on both records matches, and
            // string fields compare by value; the && chain stops at the first field that differs.
            return x.HashKey == y.HashKey
                && x.DealerCode == y.DealerCode
                && x.VehicleName == y.VehicleName
                && x.Family == y.Family
                && x.FamilySegment == y.FamilySegment
                && x.Period == y.Period
                && x.Category == y.Category
                && x.SummaryOrDetail == y.SummaryOrDetail
                && x.CategoryCode == y.CategoryCode
                && x.CategoryDescription == y.CategoryDescription
                && x.SubCategory == y.SubCategory
                && x.SubCategoryCode == y.SubCategoryCode
                && x.SubCategoryDescription == y.SubCategoryDescription
                && x.ConflictKey == y.ConflictKey
                && x.CombinedUsingPeriods == y.CombinedUsingPeriods
                && x.DealerSalesAvgDOL == y.DealerSalesAvgDOL
                && x.DealerSalesTotal == y.DealerSalesTotal
                && x.DealerSalesMix == y.DealerSalesMix
                && x.DealerInventoryAvgDOL == y.DealerInventoryAvgDOL
                && x.DealerInventoryVolume == y.DealerInventoryVolume
                && x.DealerInventoryInTransit == y.DealerInventoryInTransit
                && x.MarketAreaSalesAvgDOL == y.MarketAreaSalesAvgDOL
                && x.MarketAreaSalesTotal == y.MarketAreaSalesTotal
                && x.MarketAreaSalesMix == y.MarketAreaSalesMix
                && x.MarketAreaInventoryAvgDOL == y.MarketAreaInventoryAvgDOL
                && x.MarketAreaInventoryVolume == y.MarketAreaInventoryVolume
                && x.MarketAreaInventoryInTransit == y.MarketAreaInventoryInTransit
                && x.MarketAreaInventoryTotal == y.MarketAreaInventoryTotal
                && x.MarketAreaInventoryMix == y.MarketAreaInventoryMix
                && x.RegionSalesAvgDOL == y.RegionSalesAvgDOL
                && x.RegionSalesTotal == y.RegionSalesTotal
                && x.RegionSalesMix == y.RegionSalesMix
                && x.RegionInventoryAvgDOL == y.RegionInventoryAvgDOL
                && x.RegionInventoryVolume == y.RegionInventoryVolume
                && x.RegionInventoryInTransit == y.RegionInventoryInTransit
                && x.RegionInventoryTotal == y.RegionInventoryTotal
                && x.RegionInventoryMix == y.RegionInventoryMix;
        }

        /// <summary>
        /// Folds each field's hash into a running total by multiplying by 23 and then adding, so
        /// the order in which fields are folded changes the result.
        /// </summary>
        public int GetHashCode(ValteFenRecord obj)
        {
            // A null record hashes to 0 rather than throwing.
            if (obj == null)
            {
                return 0;
            }

            // Worked start: with a HashKey hash of h, the first step gives 17 * 23 + h = 391 + h;
            // a null HashKey gives 391, and the next step multiplies that by 23 to 8993 before
            // adding DealerCode's hash.
            var hash = 17;

            // The null-conditional call with ?? 0 lets a missing field count as zero instead of
            // throwing; in C#'s default unchecked context the repeated multiplication wraps around
            // on overflow rather than failing.
            hash = (hash * 23) + (obj.HashKey?.GetHashCode() ?? 0);
            hash = (hash * 23) + (obj.DealerCode?.GetHashCode() ?? 0);
            hash = (hash * 23) + (obj.VehicleName?.GetHashCode() ?? 0);
            hash = (hash * 23) + (obj.Family?.GetHashCode() ?? 0);
            hash = (hash * 23) + (obj.FamilySegment?.GetHashCode() ?? 0);
            hash = (hash * 23) + (obj.Period?.GetHashCode() ?? 0);
            hash = (hash * 23) + (obj.Category?.GetHashCode() ?? 0);
            hash = (hash * 23) + (obj.SummaryOrDetail?.GetHashCode() ?? 0);
            hash = (hash * 23) + (obj.CategoryCode?.GetHashCode() ?? 0);
            hash = (hash * 23) + (obj.CategoryDescription?.GetHashCode() ?? 0);
            hash = (hash * 23) + (obj.SubCategory?.GetHashCode() ?? 0);
            hash = (hash * 23) + (obj.SubCategoryCode?.GetHashCode() ?? 0);
            hash = (hash * 23) + (obj.SubCategoryDescription?.GetHashCode() ?? 0);
            hash = (hash * 23) + (obj.ConflictKey?.GetHashCode() ?? 0);
            // CombinedUsingPeriods, which Equals compares right after ConflictKey, is not hashed,
            // so the numeric dealer, market area and region fields follow directly.
            hash = (hash * 23) + (obj.DealerSalesAvgDOL?.GetHashCode() ?? 0);
            hash = (hash * 23) + (obj.DealerSalesTotal?.GetHashCode() ?? 0);
            hash = (hash * 23) + (obj.DealerSalesMix?.GetHashCode() ?? 0);
            hash = (hash * 23) + (obj.DealerInventoryAvgDOL?.GetHashCode() ?? 0);
            hash = (hash * 23) + (obj.DealerInventoryVolume?.GetHashCode() ?? 0);
            hash = (hash * 23) + (obj.DealerInventoryInTransit?.GetHashCode() ?? 0);
            hash = (hash * 23) + (obj.MarketAreaSalesAvgDOL?.GetHashCode() ?? 0);
            hash = (hash * 23) + (obj.MarketAreaSalesTotal?.GetHashCode() ?? 0);
            hash = (hash * 23) + (obj.MarketAreaSalesMix?.GetHashCode() ?? 0);
            hash = (hash * 23) + (obj.MarketAreaInventoryAvgDOL?.GetHashCode() ?? 0);
            hash = (hash * 23) + (obj.MarketAreaInventoryVolume?.GetHashCode() ?? 0);
            hash = (hash * 23) + (obj.MarketAreaInventoryInTransit?.GetHashCode() ?? 0);
            hash = (hash * 23) + (obj.MarketAreaInventoryTotal?.GetHashCode() ?? 0);
            hash = (hash * 23) + (obj.MarketAreaInventoryMix?.GetHashCode() ?? 0);
            hash = (hash * 23) + (obj.RegionSalesAvgDOL?.GetHashCode() ?? 0);
            hash = (hash * 23) + (obj.RegionSalesTotal?.GetHashCode() ?? 0);
            hash = (hash * 23) + (obj.RegionSalesMix?.GetHashCode() ?? 0);
            hash = (hash * 23) + (obj.RegionInventoryAvgDOL?.GetHashCode() ?? 0);
            hash = (hash * 23) + (obj.RegionInventoryVolume?.GetHashCode() ?? 0);
            hash = (hash * 23) + (obj.RegionInventoryInTransit?.GetHashCode() ?? 0);
            hash = (hash * 23) + (obj.RegionInventoryTotal?.GetHashCode() ?? 0);
            hash = (hash * 23) + (obj.RegionInventoryMix?.GetHashCode() ?? 0);

            // Two records with equal hashes may still differ, so callers rely on Equals to settle
            // such collisions.
            return hash;
        }
    }
}
