/*
 * Sums dealer, market and region totals over one record group and runs the shared base
 * calculations. The constructor stores records and inputs, then calls UpdateTotalsAndCalculate,
 * which fills every sum and calls PerformCalculations; that override sums the dealer inventory
 * total again before delegating to the base.
 */
using System.Linq;
using ValteFens.Shared;
using Posh.ValteFens;
using static ValteFens.Shared.ValteFenInputSettings;

namespace ValteFens
{
    internal class StandardCalculator : ValteFenCalculator<IValteFen>
    {
        public StandardCalculator(IValteFen[] valteFens, ValteFenInputs inputs)
        {
            Initialize(valteFens);

            Inputs = inputs;

            UpdateTotalsAndCalculate();
        }

        /// <summary>
        /// Recomputes the inventory total before base calculations, so a change to ActiveValteFens
        /// after construction is reflected.
        /// </summary>
        public override void PerformCalculations()
        {
            SumOfDealerInventoryTotal = ActiveValteFens.Sum(x => x.DealerInventoryTotal);
            base.PerformCalculations();
        }

        public override void UpdateTotalsAndCalculate()
        {
            SumOfDealerInventoryStock = ActiveValteFens.Sum(x => x.DealerInventoryVolume);
            // Also summed in PerformCalculations; both give the same value unless ActiveValteFens
            // changes in between.
            SumOfDealerInventoryTotal = ActiveValteFens.Sum(x => x.DealerInventoryTotal);
            SumOfMarketInventoryTotal = ActiveValteFens.Sum(x => x.MarketAreaInventoryTotal);
            SumOfRegionInventoryTotal = ActiveValteFens.Sum(x => x.RegionInventoryTotal);

            // Sales totals include adjustments; inventory totals do not.
            SumOfDealerSalesTotal = ActiveValteFens.Sum(x => x.DealerSalesTotal + x.DealerSalesAdjustment);
            // Each row adds its adjustment: market totals 10 and 5 with adjustments 2 and -1 give
            // 16.
            SumOfMarketSalesTotal = ActiveValteFens.Sum(x => x.MarketAreaSalesTotal + x.MarketAreaSalesAdjustment);
            SumOfRegionSalesTotal = ActiveValteFens.Sum(x => x.RegionSalesTotal + x.RegionSalesAdjustment);

            PerformCalculations();
        }
    }
}
