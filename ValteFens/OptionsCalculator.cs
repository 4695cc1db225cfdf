/*
 * Calculator for one group of option records that takes its totals and sales averages from a
 * single parent summary record. The constructor loads the records, sets the inputs, stores the
 * parent and then computes right away, so no separate call is needed.
 */
using Posh.ValteFens;
using ValteFens.Shared;
using static ValteFens.Shared.ValteFenInputSettings;

namespace ValteFens
{
    internal class OptionsCalculator : ValteFenCalculator<IValteFen>
    {
        private readonly IValteFen ftParent;

        public OptionsCalculator(IValteFen[] valteFens, IValteFen ftSummaryEntry, ValteFenInputs optionInputs)
        {
            Initialize(valteFens);

            Inputs = optionInputs;

            // The parent must be assigned before the next call, because that call reads the
            // parent's totals.
            ftParent = ftSummaryEntry;
            UpdateTotalsAndCalculate();
        }

        public override void UpdateTotalsAndCalculate()
        {
            SumOfDealerInventoryStock = ftParent.DealerInventoryVolume;
            SumOfDealerInventoryTotal = ftParent.DealerInventoryTotal;

            SumOfDealerSalesTotal = ftParent.DealerSalesTotal;

            SumOfMarketSalesTotal = ftParent.MarketAreaSalesTotal;
            SumOfMarketInventoryTotal = ftParent.MarketAreaInventoryTotal;

            SumOfRegionSalesTotal = ftParent.RegionSalesTotal;
            SumOfRegionInventoryTotal = ftParent.RegionInventoryTotal;

            PerformCalculations();
        }

        /// <summary>
        /// The weighted averages passed in are ignored, and only the parent's dealer, market and
        /// region sales averages are used.
        /// </summary>
        public override decimal CalculatePercentAvgTurnRate(IValteFen ft, WeightedAverages wAvg)
        {
            WeightedAverages parentAverages = new WeightedAverages
            {
                DealerSalesDOL = ftParent.DealerSalesAvgDOL,
                MarketSalesDOL = ftParent.MarketAreaSalesAvgDOL,
                RegionSalesDOL = ftParent.RegionSalesAvgDOL
            };
            return base.CalculatePercentAvgTurnRate(ft, parentAverages);
        }

        /// <summary>
        /// The empty body makes this call a no-op for options.
        /// </summary>
        public override void NormalizeTargetMixes()
        {
        }
    }
}
