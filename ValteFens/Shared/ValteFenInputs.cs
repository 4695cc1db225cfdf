
/*
 * Holds the tuning numbers that the calculator formulas read: quantity bases, contribution caps,
 * minimum and maximum factors, and scaling factors for the demand score, the overstock supply
 * adjustment and the turn rate adjustment. One constructor fills them from the global
 * ValteFenInputSettings.Values, choosing quantity bases by data format level and scaling factors
 * by the item's grouping. Another copies an OptionSettings object field by field, and the
 * parameterless one zeroes everything. GetGrouping maps an item to the category whose scaling
 * factors apply.
 */
namespace ValteFens.Shared;

public struct ValteFenInputs
{
    /// <summary>
    /// Left false by every constructor shown. When true, the calculator drops region terms from the
    /// overstock, demand score and turn rate formulas.
    /// </summary>
    public bool IgnoreRegionNumbers = false;


    public int DemandScore_QuantityBasis { get; set; }
    public decimal DemandScore_DealerSalesMaxContribution { get; set; }
    public decimal DemandScore_MarketSalesMaxContributionToMSAlternative { get; set; }
    public decimal DemandScore_StockUnitFactor { get; set; }

    public int OverstockSupplyAdjustment_SupplyAdjustmentQuantityBasis { get; set; }
    public decimal OverstockSupplyAdjustment_MaxMarketFactorForOverstockPercent { get; set; }
    public decimal OverstockSupplyAdjustment_ScalingFactor { get; set; }
    public int OverstockSupplyAdjustment_RegionSalesQuantityBasis { get; set; }

    public int TurnRateAdjustment_QuantityBasisTurnRate { get; set; }
    public decimal TurnRateAdjustment_MaxDealerFactor { get; set; }
    public decimal TurnRateAdjustment_MinRegionFactor { get; set; }
    public decimal TurnRateAdjustment_ScalingFactor { get; set; }
    public int TurnRateAdjustment_RegionSalesQuantityBasis { get; set; }



    /// <summary>
    /// Zeroes every number, while IgnoreRegionNumbers keeps its false initializer.
    /// </summary>
    public ValteFenInputs()
    {
        DemandScore_DealerSalesMaxContribution = 0;
        DemandScore_MarketSalesMaxContributionToMSAlternative = 0;
        DemandScore_StockUnitFactor = 0;
        DemandScore_QuantityBasis = 0;

        OverstockSupplyAdjustment_SupplyAdjustmentQuantityBasis = 0;
        OverstockSupplyAdjustment_MaxMarketFactorForOverstockPercent = 0;
        OverstockSupplyAdjustment_ScalingFactor = 0;
        OverstockSupplyAdjustment_RegionSalesQuantityBasis = 0;

        TurnRateAdjustment_QuantityBasisTurnRate = 0;
        TurnRateAdjustment_MaxDealerFactor = 0;
        TurnRateAdjustment_MinRegionFactor = 0;
        TurnRateAdjustment_ScalingFactor = 0;
        TurnRateAdjustment_RegionSalesQuantityBasis = 0;
    }

    /// <summary>
    /// Builds per-item inputs from the shared settings. Every number is assigned along each
    /// non-throwing path, and IgnoreRegionNumbers stays false.
    /// </summary>
    public ValteFenInputs(IValteFenBase valteFen)
    {
        var settings = ValteFenInputSettings.Values;
        DemandScore_DealerSalesMaxContribution = settings.DemandScore_DealerSalesMaxContribution;
        DemandScore_MarketSalesMaxContributionToMSAlternative = settings.DemandScore_MarketSalesMaxContributionToMSAlternative;
        DemandScore_StockUnitFactor = settings.DemandScore_StockUnitFactor;

        OverstockSupplyAdjustment_SupplyAdjustmentQuantityBasis = settings.SupplyAdjustment_QuantityBasis;
        OverstockSupplyAdjustment_MaxMarketFactorForOverstockPercent = settings.SupplyAdjustment_MaxMarketFactorForOverstockPercent;

        TurnRateAdjustment_QuantityBasisTurnRate = settings.TurnRateAdjustment_QuantityBasisTurnRate;
        TurnRateAdjustment_MaxDealerFactor = settings.TurnRateAdjustment_MaxDealerFactor;
        TurnRateAdjustment_MinRegionFactor = settings.TurnRateAdjustment_MinRegionFactor;

        // Summary items use the summary quantity bases and all other levels use the detail ones. A
        // Paint subcategory replaces only the demand score basis.
        if (valteFen.DataFormatLevel == ValteFenFormats.Summary)
        {
            DemandScore_QuantityBasis = settings.DemandScore_QuantityBasis_Summary;
            OverstockSupplyAdjustment_RegionSalesQuantityBasis = settings.SupplyAdjustment_RegionSalesQuantityBasis_Summary;
            TurnRateAdjustment_RegionSalesQuantityBasis = settings.TurnRateAdjustment_RegionSalesQuantityBasis_Summary;
        }
        else
        {
            DemandScore_QuantityBasis = settings.DemandScore_QuantityBasis_Detail;
            OverstockSupplyAdjustment_RegionSalesQuantityBasis = settings.SupplyAdjustment_RegionSalesQuantityBasis_Detail;
            TurnRateAdjustment_RegionSalesQuantityBasis = settings.TurnRateAdjustment_RegionSalesQuantityBasis_Detail;

            if (valteFen.SubCategory == ValteFenCategories.Paint)  // The paint bucket doesn't have an increased quantity basis, but all others do
            {
                DemandScore_QuantityBasis = settings.DemandScore_QuantityBasis_Paint;
            }
        }

        // Scaling factors follow the grouping rather than the raw subcategory, so a Totals item
        // always gets the Body factors.
        var grouping = GetGrouping(valteFen);

        switch (grouping)
        {
            case ValteFenCategories.Body:
                OverstockSupplyAdjustment_ScalingFactor = settings.SupplyAdjustment_ScalingFactor_Body;
                TurnRateAdjustment_ScalingFactor = settings.TurnRateAdjustment_ScalingFactor_Body;
                break;
            // Powertrain and Entity share factors, as do Pep and BodyPep.
            case ValteFenCategories.Powertrain or ValteFenCategories.Entity:
                OverstockSupplyAdjustment_ScalingFactor = settings.SupplyAdjustment_ScalingFactor_Powertrain;
                TurnRateAdjustment_ScalingFactor = settings.TurnRateAdjustment_ScalingFactor_Powertrain;
                break;
            case ValteFenCategories.Paint:
                OverstockSupplyAdjustment_ScalingFactor = settings.SupplyAdjustment_ScalingFactor_Paint;
                TurnRateAdjustment_ScalingFactor = settings.TurnRateAdjustment_ScalingFactor_Paint;
                break;
            case ValteFenCategories.Pep or ValteFenCategories.BodyPep:
                OverstockSupplyAdjustment_ScalingFactor = settings.SupplyAdjustment_ScalingFactor_Pep;
                TurnRateAdjustment_ScalingFactor = settings.TurnRateAdjustment_ScalingFactor_Pep;
                break;
            case ValteFenCategories.Trim:
                OverstockSupplyAdjustment_ScalingFactor = settings.SupplyAdjustment_ScalingFactor_Trim;
                TurnRateAdjustment_ScalingFactor = settings.TurnRateAdjustment_ScalingFactor_Trim;
                break;
            // Options has no case here and lands in this throw. The OptionSettings constructor
            // below takes its numbers from a separate object instead.
            default:
                throw new Exception("Silly Developer! No inputs are defined for this category: " + grouping);
        }
    }

    /// <summary>
    /// Copies every number from OptionSettings, independent of any item. The setting names differ
    /// slightly; for example, TurnRateAdjustment_TurnRateQuantityBasis fills
    /// TurnRateAdjustment_QuantityBasisTurnRate.
    /// </summary>
    public ValteFenInputs(ValteFenInputSettings.OptionSettings optionSettings)
    {

        DemandScore_DealerSalesMaxContribution = optionSettings.DemandScore_DealerSalesMaxContribution;
        DemandScore_MarketSalesMaxContributionToMSAlternative = optionSettings.DemandScore_MarketSalesMaxContributionToMSAlternative;
        DemandScore_StockUnitFactor = optionSettings.DemandScore_StockUnitFactor;
        DemandScore_QuantityBasis = optionSettings.DemandScore_QuantityBasis;

        OverstockSupplyAdjustment_SupplyAdjustmentQuantityBasis = optionSettings.SupplyAdjustment_QuantityBasis;
        OverstockSupplyAdjustment_MaxMarketFactorForOverstockPercent = optionSettings.SupplyAdjustment_MaxMarketFactorForOverstockPercent;
        OverstockSupplyAdjustment_ScalingFactor = optionSettings.SupplyAdjustment_ScalingFactor;
        OverstockSupplyAdjustment_RegionSalesQuantityBasis = optionSettings.SupplyAdjustment_RegionSalesQuantityBasis;

        TurnRateAdjustment_QuantityBasisTurnRate = optionSettings.TurnRateAdjustment_TurnRateQuantityBasis;
        TurnRateAdjustment_MaxDealerFactor = optionSettings.TurnRateAdjustment_MaxDealerFactor;
        TurnRateAdjustment_MinRegionFactor = optionSettings.TurnRateAdjustment_MinRegionFactor;
        TurnRateAdjustment_ScalingFactor = optionSettings.TurnRateAdjustment_ScalingFactor;
        TurnRateAdjustment_RegionSalesQuantityBasis = optionSettings.TurnRateAdjustment_RegionSalesQuantityBasis;
    }

    /// <summary>
    /// Maps ValteFens back to the global summary categories for looking up inputs
    /// </summary>
    internal static string GetGrouping(IValteFenBase valteFen)
    {
        // Summary items group by Category, Totals items always by Body, and detail items by
        // SubCategory, falling back to Body when it is null.
        if (valteFen.DataFormatLevel == ValteFenFormats.Summary)
        {
            return valteFen.Category;
        }
        else if (valteFen.DataFormatLevel == ValteFenFormats.Totals)
        {
            return ValteFenCategories.Body;
        }
        else
        {
            return valteFen.SubCategory ?? ValteFenCategories.Body;
        }
    }
}
