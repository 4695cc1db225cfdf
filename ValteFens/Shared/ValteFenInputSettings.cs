/*
 * Chooses the tuning inputs for a row's calculator from process-wide static state. Rows whose
 * SubCategory is Options get one of three OptionSettings presets from Values, picked by whether
 * their SubCategoryCode is in the medium or high priority code set. Every other row gets inputs
 * built from the row itself, with region numbers ignored for Summary rows when IsLincoln is set.
 * SetOptionInputs must fill the code sets before GetCalculatorInputs is called; otherwise every
 * option row falls to the low-priority preset.
 */
using System.Linq;

namespace ValteFens.Shared;

public class ValteFenInputSettings
{
    public static bool IsLincoln { get; set; } = false;
    /// <summary>
    /// Both sets start empty, so until SetOptionInputs runs every Options row gets
    /// LowPriorityOptions.
    /// </summary>
    public static HashSet<string> HighPriorityOptionCodes { get; set; } = [];
    public static HashSet<string> MediumPriorityOptionCodes { get; set; } = [];
    /// <summary>
    /// This is one shared instance, and its presets are what GetCalculatorInputs passes on.
    /// Replacing it or editing its properties changes every later call.
    /// </summary>
    public static ValteFenInputSettings Values { get; set; } = new();
    /// <summary>
    /// Medium is checked before high, so a code in both sets gets medium inputs. For example, with
    /// medium {"A"} and high {"A","B"}, code A gets medium, B gets high and C gets low.
    /// </summary>
    public static ValteFenInputs GetCalculatorInputs(IValteFenBase valteFen)
    {
        if(valteFen.SubCategory == ValteFenCategories.Options)
        {
            if(MediumPriorityOptionCodes.Contains(valteFen.SubCategoryCode ?? string.Empty))
            {
                return new ValteFenInputs(Values.MediumPriorityOptions);
            }
            else if(HighPriorityOptionCodes.Contains(valteFen.SubCategoryCode ?? string.Empty))
            {
                return new ValteFenInputs(Values.HighPriorityOptions);
            }
            else
            {
                return new ValteFenInputs(Values.LowPriorityOptions);
            }
        }
        else
        {
            var inputs = new ValteFenInputs(valteFen);

            // For Detail or Totals rows, or when IsLincoln is false, IgnoreRegionNumbers stays as
            // the ValteFenInputs constructor left it.
            if(valteFen.DataFormatLevel == ValteFenFormats.Summary && IsLincoln)
            {
                inputs.IgnoreRegionNumbers = true;
            }
            return inputs;
        }
    }
    /// <summary>
    /// A null or empty argument leaves that set unchanged instead of clearing it. Split does not
    /// trim, so "A, B" gives "A" and " B". Building a HashSet drops duplicates, so "A,B,A" gives
    /// {A, B}.
    /// </summary>
    public static void SetOptionInputs(string highPriorityOptions, string mediumPriorityOptions)
    {
        if(! string.IsNullOrEmpty(mediumPriorityOptions))
            MediumPriorityOptionCodes = [.. mediumPriorityOptions.Split(',')];
        if(!string.IsNullOrEmpty(highPriorityOptions))
            HighPriorityOptionCodes = [.. highPriorityOptions.Split(',')];
    }
    /// <summary>
    /// Groups one set of demand, supply and turn-rate tuning values. One instance is passed to
    /// ValteFenInputs for each option row.
    /// </summary>
    public class OptionSettings
    {
        public int DemandScore_QuantityBasis { get; set; }
        public decimal DemandScore_DealerSalesMaxContribution { get; set; }
        public decimal DemandScore_MarketSalesMaxContributionToMSAlternative { get; set; }
        public decimal DemandScore_StockUnitFactor { get; set; }
        public int SupplyAdjustment_QuantityBasis { get; set; }
        public decimal SupplyAdjustment_MaxMarketFactorForOverstockPercent { get; set; }
        public int SupplyAdjustment_RegionSalesQuantityBasis { get; set; }
        public decimal SupplyAdjustment_ScalingFactor { get; set; }
        public int TurnRateAdjustment_TurnRateQuantityBasis { get; set; }
        public decimal TurnRateAdjustment_MaxDealerFactor { get; set; }
        public decimal TurnRateAdjustment_MinRegionFactor { get; set; }
        public decimal TurnRateAdjustment_ScalingFactor { get; set; }
        public int TurnRateAdjustment_RegionSalesQuantityBasis { get; set; }
    }
    /// <summary>
    /// The three presets share every value except DemandScore_DealerSalesMaxContribution and the
    /// two ScalingFactor fields. The high preset uses 0.4, 0.4 and 0.60, and the medium preset uses
    /// 0.2, 0.25 and 0.37.
    /// </summary>
    public OptionSettings HighPriorityOptions { get; set; } = new OptionSettings
    {
        DemandScore_QuantityBasis = 50,
        DemandScore_DealerSalesMaxContribution = 0.4M,
        DemandScore_MarketSalesMaxContributionToMSAlternative = 0.9M,
        DemandScore_StockUnitFactor = 1.0M,
        SupplyAdjustment_QuantityBasis = 50,
        SupplyAdjustment_MaxMarketFactorForOverstockPercent = 0.9M,
        SupplyAdjustment_ScalingFactor = 0.4M,
        SupplyAdjustment_RegionSalesQuantityBasis = 100,
        TurnRateAdjustment_TurnRateQuantityBasis = 35,
        TurnRateAdjustment_MaxDealerFactor = 0.7M,
        TurnRateAdjustment_MinRegionFactor = 0.1M,
        TurnRateAdjustment_ScalingFactor = 0.60M,
        TurnRateAdjustment_RegionSalesQuantityBasis = 100,
    };
    public OptionSettings MediumPriorityOptions { get; set; } = new OptionSettings
    {
        DemandScore_QuantityBasis = 50,
        DemandScore_DealerSalesMaxContribution = 0.2M,
        DemandScore_MarketSalesMaxContributionToMSAlternative = 0.9M,
        DemandScore_StockUnitFactor = 1.0M,
        SupplyAdjustment_QuantityBasis = 50,
        SupplyAdjustment_MaxMarketFactorForOverstockPercent = 0.9M,
        SupplyAdjustment_ScalingFactor = 0.25M,
        SupplyAdjustment_RegionSalesQuantityBasis = 100,
        TurnRateAdjustment_TurnRateQuantityBasis = 35,
        TurnRateAdjustment_MaxDealerFactor = 0.7M,
        TurnRateAdjustment_MinRegionFactor = 0.1M,
        TurnRateAdjustment_ScalingFactor = 0.37M,
        TurnRateAdjustment_RegionSalesQuantityBasis = 100,
    };
    /// <summary>
    /// This preset matches the medium preset except that both scaling factors are 0.
    /// </summary>
    public OptionSettings LowPriorityOptions { get; set; } = new OptionSettings
    {
        DemandScore_QuantityBasis = 50,
        DemandScore_DealerSalesMaxContribution = 0.2M,
        DemandScore_MarketSalesMaxContributionToMSAlternative = 0.9M,
        DemandScore_StockUnitFactor = 1.0M,
        SupplyAdjustment_QuantityBasis = 50,
        SupplyAdjustment_MaxMarketFactorForOverstockPercent = 0.9M,
        SupplyAdjustment_ScalingFactor = 0.0M,
        SupplyAdjustment_RegionSalesQuantityBasis = 100,
        TurnRateAdjustment_TurnRateQuantityBasis = 35,
        TurnRateAdjustment_MaxDealerFactor = 0.7M,
        TurnRateAdjustment_MinRegionFactor = 0.1M,
        TurnRateAdjustment_ScalingFactor = 0.0M,
        TurnRateAdjustment_RegionSalesQuantityBasis = 100,
    };
    /// <summary>
    /// These non-option values vary by format level (Summary, Paint, Detail) or by category (Body,
    /// Pep, Powertrain, Paint, Trim), not by priority.
    /// </summary>
    public int DemandScore_QuantityBasis_Summary { get; set; } = 100;
    public int DemandScore_QuantityBasis_Paint {  get; set; }
    = 100;
    public int DemandScore_QuantityBasis_Detail {  get; set; }
    = 100;

    public decimal DemandScore_DealerSalesMaxContribution { get; set; } = 0.6M;

    public decimal DemandScore_MarketSalesMaxContributionToMSAlternative { get; set; } = 0.9M;
    public decimal DemandScore_StockUnitFactor { get; set; } = 1.0M;

    /// <summary>
    /// This is 10 here, against 50 in every option preset.
    /// </summary>
    public int SupplyAdjustment_QuantityBasis { get; set; } = 10;
    public decimal SupplyAdjustment_MaxMarketFactorForOverstockPercent { get; set; } = 0.9M;
    public int SupplyAdjustment_RegionSalesQuantityBasis_Summary { get; set; } = 100;
    public int SupplyAdjustment_RegionSalesQuantityBasis_Detail { get; set; } = 100;    
    /// <summary>
    /// Paint and Trim get smaller scaling factors (0.35 for supply, 0.5 for turn rate) than Body,
    /// Pep and Powertrain (0.5 and 0.75).
    /// </summary>
    public decimal SupplyAdjustment_ScalingFactor_Body { get; set; } = 0.5M;
    public decimal SupplyAdjustment_ScalingFactor_Pep { get; set; } = 0.5M;
    public decimal SupplyAdjustment_ScalingFactor_Powertrain { get; set; } = 0.5M;
    public decimal SupplyAdjustment_ScalingFactor_Paint { get; set; } = 0.35M;
    public decimal SupplyAdjustment_ScalingFactor_Trim { get; set; } = 0.35M;

    public int TurnRateAdjustment_QuantityBasisTurnRate { get; set; } = 35;
    public decimal TurnRateAdjustment_MaxDealerFactor { get; set; } = 0.7M;
    public decimal TurnRateAdjustment_MinRegionFactor { get; set; } = 0.1M;
    public int TurnRateAdjustment_RegionSalesQuantityBasis_Summary { get; set; } = 100;
    public int TurnRateAdjustment_RegionSalesQuantityBasis_Detail { get; set; } = 100;
    public decimal TurnRateAdjustment_ScalingFactor_Body { get; set; } = 0.75M;
    public decimal TurnRateAdjustment_ScalingFactor_Pep { get; set; } = 0.75M;
    public decimal TurnRateAdjustment_ScalingFactor_Powertrain { get; set; } = 0.75M;
    public decimal TurnRateAdjustment_ScalingFactor_Paint { get; set; } = 0.5M;
    public decimal TurnRateAdjustment_ScalingFactor_Trim { get; set; } = 0.5M;
}
