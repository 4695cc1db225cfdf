/*
 * Defines a weighted-average extension over any sequence and uses it to condense an array of
 * IValteFenBase rows into four decimal averages, one for each sales level (region, market area,
 * dealer, VIN dealer), each weighted by that level's sales total.
 */
namespace ValteFens.Shared;
public static class Formulas
{
    /// <summary>
    /// A null weight or null value becomes 0, so a row with a null value still adds weight and
    /// pulls the result down. For example, rows (10, 20) and (30, 40) give (200 + 1200) / 40 = 35.
    /// Empty input or a zero total weight returns null.
    /// </summary>
    public static decimal? WeightedAverage<T>(this IEnumerable<T> records, Func<T, int?> fnDenominator, Func<T, int?> avg) =>
        // pairs is an array of (denominator, avg) tuples
        records.Select(x => (denominator: fnDenominator(x) ?? 0, avg: (decimal)(avg(x) ?? 0))).ToArray() is { Length: > 0 } pairs && 
        pairs.Sum(x => x.denominator) is { } denominatorSum && 
        pairs.Sum(x => x.denominator * x.avg) is { } amount 
            ? denominatorSum == 0 ? null : amount / denominatorSum
            : null;
}

public struct WeightedAverages
{
    public WeightedAverages(IValteFenBase[] activeValteFens)
    {
        // An empty array or all-zero totals turn the null result into 0.
        RegionSalesDOL = activeValteFens.WeightedAverage(x=> x.RegionSalesTotal, x=> x.RegionSalesAvgDOL) ?? 0;
        MarketSalesDOL = activeValteFens.WeightedAverage(x => x.MarketAreaSalesTotal, x => x.MarketAreaSalesAvgDOL) ?? 0;
        DealerSalesDOL = activeValteFens.WeightedAverage(x => x.DealerSalesTotal, x => x.DealerSalesAvgDOL) ?? 0;
        VinDealerSalesDOL = activeValteFens.WeightedAverage(x => x.VinDealerSalesTotal, x => x.VinDealerSalesAvgDOL) ?? 0;
    }
    public decimal DealerSalesDOL { get; set; }
    public decimal VinDealerSalesDOL { get; set; }
    public decimal MarketSalesDOL { get; set; }
    public decimal RegionSalesDOL { get; set; }
}
