/*
 * Converts the five mix fields of every record from percentages to fractions by dividing by 100,
 * in place.
 */
using ValteFen.Compiler.Data;

namespace ValteFen.Compiler.Standardizations
{
    public class StandardizeMixPercents : IStandardization, IJournalAware
    {
        public string[] MustRunBefore => Array.Empty<string>();

        public string[] MustRunAfter => Array.Empty<string>();

        public ValteFenRecord[] Standardize(ValteFenRecord[] data)
        {
            foreach (var item in data)
            {
                // A missing value becomes 0. Each run divides again, so this pass must run only
                // once on a given record set.
                item.DealerSalesMix = item.DealerSalesMix.GetValueOrDefault() / 100;
                item.MarketAreaInventoryMix = item.MarketAreaInventoryMix.GetValueOrDefault() / 100;
                item.MarketAreaSalesMix = item.MarketAreaSalesMix.GetValueOrDefault() / 100;
                item.RegionInventoryMix = item.RegionInventoryMix.GetValueOrDefault() / 100;
                item.RegionSalesMix = item.RegionSalesMix.GetValueOrDefault() / 100;
            }
            return data;
        }
    }
}
