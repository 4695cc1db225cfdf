/*
 * Computes, for one family segment's group of items, a set of mixes and scores that ends in a
 * normalized target mix and a variance per item. The Sum* totals have protected setters and
 * UpdateTotalsAndCalculate is abstract, so a derived class is where the totals get set. Initialize
 * must run first, because every formula reads ActiveValteFens and Inputs. PerformCalculations
 * builds weighted averages, runs Calculate on each item, normalizes target mixes across the group
 * and only then computes variances. The class is also an equality comparer that treats
 * calculations with the same FamilySegment as equal.
 */
using System.Diagnostics.CodeAnalysis;
using static ValteFens.Shared.ValteFenInputSettings;

namespace ValteFens.Shared;

/// <summary>
/// Base calculator for one family segment's group of ValteFens. It also compares calculations by
/// FamilySegment only, so two calculators over the same segment count as equal.
/// </summary>
public abstract class ValteFenCalculator<TValteFen> : IEqualityComparer<IValteFenCalculation>, IValteFenCalculation
    where TValteFen : class, IValteFenBase
{
    /// <summary>
    /// Four characters taken from a new GUID, set once per instance; no calculation here reads it.
    /// </summary>
    public string Id { get; } = Guid.NewGuid().ToString().Substring(0, 4); //Unique ID, just for my debugging purposes

    /// <summary>
    /// Set by Initialize to the first item's FamilySegment and SubCategory joined with "+". The
    /// comparer below equates calculations on this string alone.
    /// </summary>
    public string FamilySegment { get; protected set; } = string.Empty;

    public int FamilySegmentIndex { get; protected set; }

    /// <summary>
    /// Initialize points both arrays at the same input array. Only ActiveValteFens is read by the
    /// calculations here, and it has a protected setter, so a derived class can replace it while
    /// OriginalValteFens keeps the full set.
    /// </summary>
    protected TValteFen[] OriginalValteFens { get; set; } = [];

    public TValteFen[] ActiveValteFens { get; protected set; } = [];

    /// <summary>
    /// Set by SetInputs from the first item. Because this is a struct, each read returns a copy.
    /// </summary>
    public ValteFenInputs Inputs { get; set; }

    /// <summary>
    /// Rebuilt from ActiveValteFens at the start of each PerformCalculations run, then passed to
    /// CalculatePercentAvgTurnRate.
    /// </summary>
    public WeightedAverages WeightedAverages { get; set; }



    /// <summary>
    /// SumOfDealerInventoryStock is discounted by one minus the stock unit factor inside the dealer
    /// inventory mix denominator.
    /// </summary>
    public int SumOfDealerInventoryTotal { get; protected set; }
    public int SumOfDealerInventoryStock { get; protected set; }
    public virtual int SumOfProposed { get; protected set; }

    /// <summary>
    /// These sums are the denominators for the per-item mixes. Compared against the quantity bases
    /// in Inputs, they also pick the branches of the demand score and of both adjustments.
    /// </summary>
    public decimal SumOfDealerSalesTotal { get; protected set; }
    public decimal SumOfVinDealerSalesTotal { get; protected set; }
    public decimal SumOfMarketSalesTotal { get; protected set; }
    public decimal SumOfMarketInventoryTotal { get; protected set; }
    public decimal SumOfRegionSalesTotal { get; protected set; }
    public decimal SumOfRegionInventoryTotal { get; protected set; }

    public decimal SumOfTargetMix { get; protected set; }


    /// <summary>
    /// Abstract; its implementation is where the protected Sum* totals can be set before the
    /// calculation runs.
    /// </summary>
    public abstract void UpdateTotalsAndCalculate();

    public virtual void PerformCalculations()
    {
        // Must be rebuilt before the loop, because CalculatePercentAvgTurnRate reads these
        // averages for every item.
        WeightedAverages = new WeightedAverages(ActiveValteFens);                      // Total weighted averages for each lifeCycle calculation
        foreach (var ft in ActiveValteFens)
            Calculate(ft);      // each lifeCycle calculation regardless of data format level
        // Normalization needs every item's TargetMix, so it runs only after the first loop has
        // finished.
        NormalizeTargetMixes();
        foreach (var ft in ActiveValteFens)
            ft.Variance = CalculateVariance(ft);                    //Must be done after targetmixes are normalized
        // Hook for derived classes; it does nothing here.
        OnCalculationCompleted();
    }

    /// <summary>
    /// Sets every mix on the item. Unless the item carries ExcludeFromSpecialCalculations, it then
    /// sets turn rate, overstock, demand score and target mix. Excluded items keep whatever
    /// TargetMix they already had, and that value still feeds normalization.
    /// </summary>
    protected virtual void Calculate(TValteFen ft) // each lifeCycle calculation regardless of data format level
    {
        // Calculate inventory and sales mixes
        ft.DealerSalesMix = SumOfDealerSalesTotal == 0
            ? 0
            : ((decimal)ft.DealerSalesTotal + ft.DealerSalesAdjustment) / SumOfDealerSalesTotal;
        // Sales mixes add the item's adjustment to its total before dividing, while inventory
        // mixes use the raw total. For example, sales 30 plus adjustment 10 over a segment sum of
        // 200 gives 0.2.
        ft.MarketAreaInventoryMix = SumOfMarketInventoryTotal == 0
            ? 0
            : (decimal)ft.MarketAreaInventoryTotal / SumOfMarketInventoryTotal;
        ft.MarketAreaSalesMix = SumOfMarketSalesTotal == 0
            ? 0
            : ((decimal)ft.MarketAreaSalesTotal + ft.MarketAreaSalesAdjustment) / SumOfMarketSalesTotal;
        ft.RegionInventoryMix = SumOfRegionInventoryTotal == 0
            ? 0
            : (decimal)ft.RegionInventoryTotal / SumOfRegionInventoryTotal;
        ft.RegionSalesMix = SumOfRegionSalesTotal == 0
            ? 0
            : ((decimal)ft.RegionSalesTotal + ft.RegionSalesAdjustment) / SumOfRegionSalesTotal;

        // Uses the stock-discounted formula in CalculateDealerInventoryMix rather than a plain
        // share.
        ft.DealerInventoryMix = CalculateDealerInventoryMix(ft);

        if (!ft.HasAttribute(ValteFenAttributeKeys.ExcludeFromSpecialCalculations))
        {
            // Order matters here. The turn percent must exist before CalculateTurnRateAdjustment,
            // and the demand score and overstock percent before either adjustment, because the
            // adjustments multiply by them.
            ft.AverageTurnPercent = CalculatePercentAvgTurnRate(ft, WeightedAverages);
            ft.OverstockPercentage = OverstockPercentage(ft);
            ft.DemandScore = CalculateDemandScore(ft);

            // Items for which HasAttribute with these two keys is true take the demand score alone
            // as their target and skip both adjustments. Negative results are floored at 0 in both
            // branches.
            if (ft.HasAttribute(ValteFenAttributeKeys.Foreground, ValteFenAttributeKeys.Combined_Cur))
            {
                ft.TargetMix = Math.Max(0, ft.DemandScore);
            }
            else
            {
                ft.SupplyAdjustment = CalculateSupplyAdjustment(ft);
                ft.TurnRateAdjustment = CalculateTurnRateAdjustment(ft);
                // For example, demand 0.30 with a turn adjustment of -0.02 and a supply adjustment
                // of -0.05 gives 0.23. A sum below zero becomes 0.
                ft.TargetMix = Math.Max(0, ft.DemandScore + ft.TurnRateAdjustment + ft.SupplyAdjustment);
            }
        }
    }

    protected virtual void OnCalculationCompleted()
    {

    }

    /// <summary>
    /// Throws on an empty array. Otherwise it stores the array and takes the segment name, index
    /// and inputs from the first item only, so that item decides them for the whole group. It also
    /// points each item's Calculator back at this instance.
    /// </summary>
    public void Initialize(TValteFen[] valteFens)
    {
        if (!valteFens.Any())
            throw new ArgumentException("Must have at least one ValteFen", nameof(valteFens));

        OriginalValteFens = valteFens;
        ActiveValteFens = valteFens;
        var first = valteFens.First();
        FamilySegment = first.FamilySegment + "+" + first.SubCategory;
        FamilySegmentIndex = first.FamilySegmentTotalIndex;

        foreach (var ft in valteFens)
            ft.Calculator = this;

        SetInputs(first);
    }

    /// <summary>
    /// Virtual, so a derived class can choose inputs differently. GetCalculatorInputs comes from
    /// the statically imported ValteFenInputSettings.
    /// </summary>
    public virtual void SetInputs(TValteFen valteFen)
    {
        Inputs = GetCalculatorInputs(valteFen);
    }

    /// <summary>
    /// Share of dealer inventory after discounting stock volume by one minus
    /// DemandScore_StockUnitFactor on both sides. Example: factor 0.25, item total 10 with volume
    /// 4, segment total 100 with stock 40 gives (10 - 3) / (100 - 30) = 0.1. The optional arguments
    /// replace only the two totals, not the stock terms. A non-positive sum returns 0.
    /// </summary>
    public decimal CalculateDealerInventoryMix(TValteFen ft, int? sumOfDealerInventoryTotal = null, int? dealerInventoryTotal = null)
    {
        sumOfDealerInventoryTotal ??= SumOfDealerInventoryTotal;
        dealerInventoryTotal ??= ft.DealerInventoryTotal;

        decimal dealerInventoryMix = 0;
        if (sumOfDealerInventoryTotal > 0) //Have to do this calculation based on earlier excel formulas, also eliminates the possibility of divide by zero errors happening. so it only works for calculator's current bucket of valtefens
        {
            var ignoreFactor = 1 - Inputs.DemandScore_StockUnitFactor;
            var sumOfTotals = (decimal)sumOfDealerInventoryTotal - SumOfDealerInventoryStock * ignoreFactor;
            var totals = (decimal)dealerInventoryTotal - ft.DealerInventoryVolume * ignoreFactor;
            dealerInventoryMix = totals / sumOfTotals;
        }

        return dealerInventoryMix;
    }

    /// <summary>
    /// Positive when the item holds a larger dealer inventory share than its target. It is called
    /// after normalization, so TargetMix is final by then.
    /// </summary>
    public decimal CalculateVariance(TValteFen ft) => CalculateDealerInventoryMix(ft) - ft.TargetMix;

    /// <summary>
    /// Same formula as CalculateDealerInventoryMix with both totals required, minus TargetMix. A
    /// non-positive segment sum yields the negative of TargetMix.
    /// </summary>
    public decimal CalculateVarToTarget_Internal(TValteFen ft, int sumOfDealerInventoryTotal, int dealerInventoryTotal)
    {
        decimal inventoryMix = 0;
        if (sumOfDealerInventoryTotal > 0) //Have to do this calculation based on earlier excel formulas, also eliminates the possibility of divide by zero errors happening. so it only works for calculator's current bucket of valtefens
        {
            var ignoreFactor = 1 - Inputs.DemandScore_StockUnitFactor;
            var sumOfTotals = (decimal)sumOfDealerInventoryTotal - SumOfDealerInventoryStock * ignoreFactor;
            var totals = (decimal)dealerInventoryTotal - ft.DealerInventoryVolume * ignoreFactor;
            inventoryMix = totals / sumOfTotals;
        }

        return inventoryMix - ft.TargetMix;                          //This is the var-to-target shown on the results view.
    }

    /// <summary>
    /// aOSpercentage  //aOSpercentage is "Percent overstock"
    /// </summary>
    /// <returns></returns>
    public decimal OverstockPercentage(TValteFen ft)
    {

        // Options items count as a single category, so their basis is one quantity basis rather
        // than one per active item.
        var totalCategories = ActiveValteFens.Length;
        if (ft.SubCategory == ValteFenCategories.Options)  //bFolded
            totalCategories = 1;  //bFolded

        // Example: 5 active items and a basis of 20 give 100. Market sales of 50 then give a
        // market factor of 0.5, unless the cap is lower.
        decimal preferredMarketMix = totalCategories * Inputs.OverstockSupplyAdjustment_SupplyAdjustmentQuantityBasis;  //bFolded

        decimal marketFactor;
        decimal regionFactor;
        // Ignoring region numbers puts all of the weight on the market term.
        if (Inputs.IgnoreRegionNumbers)
        {
            marketFactor = 1;
            regionFactor = 0;
        }
        else  //bFolded
        {
            decimal marketSales = SumOfMarketSalesTotal;
            marketFactor = Math.Min(marketSales / preferredMarketMix, Inputs.OverstockSupplyAdjustment_MaxMarketFactorForOverstockPercent);  //marketFactor = MIN($N$14,($O$5+$O$17+$O$11+$O$23)/$N$10)
            // The region takes the remainder, so the two weights sum to 1.
            regionFactor = 1 - marketFactor;
        }


        // Inventory mix over sales mix, minus one. An inventory mix of 0.3 against a sales mix of
        // 0.2 gives 0.5; with no sales mix the term is 0.
        var marketOverOrStock = (ft.MarketAreaSalesMix > 0)
            ? (ft.MarketAreaInventoryMix / ft.MarketAreaSalesMix) - 1
            : 0;

        var regionOverOrStock = (ft.RegionSalesMix > 0)
            ? (ft.RegionInventoryMix / ft.RegionSalesMix) - 1
            : 0;

        var overstockPercentage = (marketFactor * marketOverOrStock) + (regionFactor * regionOverOrStock);

        // Clamped to the range -0.2 to 0.2, so the 0.5 from the example above becomes 0.2.
        if (overstockPercentage < -.2m)  //-OR(X5>.2,X5<-.2) DSO guess - previous folks limited percents from -20% to +20% per category
            overstockPercentage = -.2m;
        else if (overstockPercentage > .2m)
            overstockPercentage = .2m;

        return overstockPercentage;
    }

    /// <summary>
    /// Blends mixes with weights driven by how far each level's sales sum reaches
    /// DemandScore_QuantityBasis. With enough dealer sales, only the dealer and market sales mixes
    /// are used. Otherwise the dealer weight shrinks with dealer sales and a market term fills the
    /// rest, falling back to region sales and then inventory mixes as sums drop. Example: basis
    /// 100, contribution 0.6 and dealer sales 50 give weights of 0.3 and 0.7.
    /// </summary>
    public decimal CalculateDemandScore(TValteFen ft)
    {
        if (SumOfDealerSalesTotal > Inputs.DemandScore_QuantityBasis)
        {
            return Inputs.DemandScore_DealerSalesMaxContribution * ft.DealerSalesMix
                + (1 - Inputs.DemandScore_DealerSalesMaxContribution) * ft.MarketAreaSalesMix;
        }
        else
        {
            decimal marketTermSalesZone = 0;
            // With enough market sales, the market term is the market mix, or a fixed blend of it
            // with the region mix.
            if (SumOfMarketSalesTotal > Inputs.DemandScore_QuantityBasis) {
                if (Inputs.IgnoreRegionNumbers)
                    marketTermSalesZone = ft.MarketAreaSalesMix;  //Only matters if Market Mix is calcutated, otherwise Demand Score is based entirely on SalesMix
                else
                    marketTermSalesZone = Inputs.DemandScore_MarketSalesMaxContributionToMSAlternative * ft.MarketAreaSalesMix
                        + (1 - Inputs.DemandScore_MarketSalesMaxContributionToMSAlternative) * ft.RegionSalesMix;
            }
            else
            {
                // Market sales weight the market sales mix by the fraction of the basis reached,
                // and the market inventory mix fills the rest. For example, 40 of 100 gives
                // weights of 0.4 and 0.6.
                if (Inputs.IgnoreRegionNumbers) {
                    var q = SumOfMarketSalesTotal / Inputs.DemandScore_QuantityBasis;
                    marketTermSalesZone = q * ft.MarketAreaSalesMix
                        + (1 -  q) * ft.MarketAreaInventoryMix;
                }
                else  // computes the others with default settings.
                {
                    // Region sales reach the basis, so the region sales mix fills whatever the
                    // scaled market weight leaves.
                    if (SumOfRegionSalesTotal > Inputs.DemandScore_QuantityBasis)
                    {
                        var factor = Inputs.DemandScore_MarketSalesMaxContributionToMSAlternative * SumOfMarketSalesTotal / Inputs.DemandScore_QuantityBasis;
                        marketTermSalesZone = factor * ft.MarketAreaSalesMix
                            + (1 - factor) * ft.RegionSalesMix;
                    }
                    else
                    {
                        var marketTermInventoryZone = 0m;
                        // Lowest tier: inventory mixes stand in for missing sales, nested so that
                        // each sales term is filled by the next weaker source.
                        if (SumOfMarketInventoryTotal < Inputs.DemandScore_QuantityBasis) {
                            var q = SumOfMarketInventoryTotal / Inputs.DemandScore_QuantityBasis;
                            marketTermInventoryZone = q * ft.MarketAreaInventoryMix
                                + (1 - q) * ft.RegionInventoryMix;
                        }
                        else
                            marketTermInventoryZone = ft.MarketAreaInventoryMix;


                        var term2Weight = SumOfRegionSalesTotal / Inputs.DemandScore_QuantityBasis;
                        var term2 = term2Weight * ft.RegionSalesMix + (1 - term2Weight) * marketTermInventoryZone;

                        var term3Weight = Inputs.DemandScore_MarketSalesMaxContributionToMSAlternative * SumOfMarketSalesTotal / Inputs.DemandScore_QuantityBasis;
                        marketTermSalesZone = term3Weight * ft.MarketAreaSalesMix
                            + (1 - term3Weight) * term2;
                    }
                }
            }

            // The dealer weight grows linearly with dealer sales up to the basis, where the first
            // branch takes over.
            var weight = Inputs.DemandScore_DealerSalesMaxContribution * SumOfDealerSalesTotal / Inputs.DemandScore_QuantityBasis;
            return weight * ft.DealerSalesMix
                + (1 - weight) * marketTermSalesZone;
        }
    }

    /// <summary>
    /// Negative of demand score times turn percent, scaled down when region sales are below their
    /// basis and then multiplied by the scaling factor. Example: demand 0.3, turn percent 0.1, and
    /// region sales of 50 against a basis of 100 give -0.03 × 0.5 = -0.015 before scaling.
    /// </summary>
    public decimal CalculateTurnRateAdjustment(TValteFen ft)
    {
        var turnRateAdjustment = ft.DemandScore * ft.AverageTurnPercent * -1m;

        if (SumOfRegionSalesTotal < Inputs.TurnRateAdjustment_RegionSalesQuantityBasis)
            turnRateAdjustment = turnRateAdjustment * SumOfRegionSalesTotal / Inputs.TurnRateAdjustment_RegionSalesQuantityBasis;

        return turnRateAdjustment * Inputs.TurnRateAdjustment_ScalingFactor;
    }

    /// <summary>
    /// Weighted relative deviation of the item's average DOL from the group's weighted averages at
    /// dealer, market and region level. The result is capped above at 0.2 but not below. Items with
    /// no region sales get 0.
    /// </summary>
    public virtual decimal CalculatePercentAvgTurnRate(TValteFen ft, WeightedAverages wAvg)
    {
        if (ft.RegionSalesTotal == 0)  //This comparison excludes this calculation for all ValteFens that are in underzones in calculators
        {
            return 0;
        }
        else
        {
            var regionTerm = (wAvg.RegionSalesDOL > 0)
                ? (decimal)ft.RegionSalesAvgDOL / wAvg.RegionSalesDOL - 1
                : 0;

            var marketTerm = (wAvg.MarketSalesDOL > 0)
                ? (decimal)ft.MarketAreaSalesAvgDOL / wAvg.MarketSalesDOL - 1
                : 0;

            var dealerTerm = (wAvg.DealerSalesDOL > 0)
                ? (decimal)ft.DealerSalesAvgDOL / wAvg.DealerSalesDOL - 1
                : 0;

            // Dealer sales over the basis, capped at TurnRateAdjustment_MaxDealerFactor. For
            // example, 15 of 30 gives 0.5, which a cap of 0.4 lowers to 0.4.
            var dealerFactor = Math.Min((decimal)ft.DealerSalesTotal / Inputs.TurnRateAdjustment_QuantityBasisTurnRate, Inputs.TurnRateAdjustment_MaxDealerFactor);

            decimal marketFactor;
            decimal regionFactor;

            if (Inputs.IgnoreRegionNumbers)
            {
                marketFactor = (1 - dealerFactor);
                regionFactor = 0;
            }
            else
            {
                // Thin market sales shrink the market weight, and the region gets what remains.
                if (ft.MarketAreaSalesTotal < Inputs.TurnRateAdjustment_QuantityBasisTurnRate)
                    marketFactor = (1 - dealerFactor) * ((decimal)ft.MarketAreaSalesTotal / Inputs.TurnRateAdjustment_QuantityBasisTurnRate);
                else
                    marketFactor = (1 - dealerFactor);

                regionFactor = 1 - marketFactor - dealerFactor;
                // When the region weight is raised to its minimum, the market weight is recomputed
                // so that the three weights still sum to 1.
                if (regionFactor < Inputs.TurnRateAdjustment_MinRegionFactor)
                {
                    regionFactor = Inputs.TurnRateAdjustment_MinRegionFactor;
                    marketFactor = 1 - regionFactor - dealerFactor;
                }
            }


            var percentAvgTurnRate = dealerFactor * dealerTerm + marketFactor * marketTerm + regionFactor * regionTerm;  //aTurnPercent tho

            if (percentAvgTurnRate > 0.2m)
                return 0.2m;

            return percentAvgTurnRate;
        }
    }

    public decimal CalculateSupplyAdjustment(TValteFen ft)
    {
        // Overstock lowers the target and understock raises it. An overstock of 0.2 on a demand
        // score of 0.3 gives -0.06 before scaling.
        decimal supplyAdjustment = ft.OverstockPercentage * ft.DemandScore * -1m;

        // Region sales below the basis scale the adjustment down, as for the turn rate adjustment.
        if (SumOfRegionSalesTotal < Inputs.OverstockSupplyAdjustment_RegionSalesQuantityBasis)
            supplyAdjustment = supplyAdjustment * SumOfRegionSalesTotal / Inputs.OverstockSupplyAdjustment_RegionSalesQuantityBasis;

        return supplyAdjustment * Inputs.OverstockSupplyAdjustment_ScalingFactor;
    }


    /// <summary>
    /// Rescales TargetMix so the group sums to 1, capping each value at 1; a zero total leaves
    /// every value unchanged. For example, 0.1 and 0.3 become 0.25 and 0.75.
    /// </summary>
    public virtual void NormalizeTargetMixes()
    {
        var totalTargetMix = ActiveValteFens.Sum(x => x.TargetMix);
        if (totalTargetMix == 0)
            return;

        foreach (var ft in ActiveValteFens)
        {
            ft.TargetMix = Math.Min(1, ft.TargetMix / totalTargetMix);
        }
    }

    /// <summary>
    /// Nulls never compare equal, not even two nulls. Otherwise, objects that are equal or that
    /// share a FamilySegment string compare equal.
    /// </summary>
    public bool Equals(IValteFenCalculation? x, IValteFenCalculation? y)
    {
        if (x == null || y == null)
            return false;

        //Check whether the compared objects reference the same data.
        if (Object.Equals(x, y)) return true;

        return x.FamilySegment == y.FamilySegment;
    }

    /// <summary>
    /// Hashes the same string that Equals compares, keeping the comparer consistent for sets and
    /// dictionaries.
    /// </summary>
    public int GetHashCode([DisallowNull] IValteFenCalculation obj) => obj.FamilySegment.GetHashCode();



}
