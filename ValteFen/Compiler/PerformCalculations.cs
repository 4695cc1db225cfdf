/*
 * Fills in derived values for each record tied to a family segment total: market-area and region
 * heat (inventory mix minus sales mix), a target mix, and an attribute naming the formula used.
 * The constructor takes the journal's family totals, and Standardize passes them with the records
 * to Calculate. Calculate changes the records in place and returns the same array.
 * DetermineFormula chooses a formula from the segment totals, and CalculateTargetMix applies it.
 */
using System.Collections.Generic;
using System.Linq;
using ValteFen.Compiler.Data;
using ValteFen.Compiler.Standardizations;

namespace ValteFen.Compiler {
	public class PerformCalculations : IStandardization {
		public enum TrgMixFx {
			Fx_1_DS = 0,
			Fx_2_MS = 1,
			Fx_3_RS = 2,
			Fx_4_MI = 3,
		}
		
		private IReadOnlyList<ValteFen_FamilySegmentTotal> _familyTotals;
		
		public string[] MustRunBefore {
			get { return Array.Empty<string>(); }
		}
		
		public string[] MustRunAfter {
			get { return Array.Empty<string>(); }
		}
		
		public PerformCalculations(Journal journal) {
			_familyTotals = journal.FamilyTotals;
		}
		
		public ValteFenRecord[] Standardize(ValteFenRecord[] data) {
			return Calculate(data, _familyTotals);
		}
		
		public static ValteFenRecord[] Calculate(ValteFenRecord[] valteFens, IReadOnlyList<ValteFen_FamilySegmentTotal> totals) {
			foreach (var ft in valteFens) {
				// Records with index -1, or with no total matching their ID, are left unchanged.
				if (ft.FamilySegmentTotalIndex == -1) {
					continue;
				}
				
				// If several totals share an ID, only the first one is used.
				var total = totals.FirstOrDefault(x => x.SegmentTotalID == ft.FamilySegmentTotalIndex);
				if (total == null) {
					continue;
				}
				
				ft.MarketArea_Heat = ft.MarketAreaInventoryMix.GetValueOrDefault() - ft.MarketAreaSalesMix.GetValueOrDefault();
				ft.Region_Heat = ft.RegionInventoryMix - ft.RegionSalesMix;
				ft.TargetMix = CalculateTargetMix(ft, total);
				ft.Attributes = ft.JoinAttribute(Attributes.TargetMixFormula, DetermineFormula(ft, total).ToString());
			}
			
			return valteFens;
		}
		
		public static decimal? CalculateTargetMix(ValteFenRecord ft, ValteFen_FamilySegmentTotal totals) {
			const int percent = 100;
			// Summary rows compare totals against 100, and all other rows against 40.
			int threshold = ft.SummaryOrDetail == "Summary" ? 100 : 40;
			TrgMixFx formula = DetermineFormula(ft, totals);
			
			// Mixes are scaled to percentages, blended, rounded to 3 places, then divided back;
			// e.g. Fx_1 with dealer 0.2 and market 0.1 gives 12 + 4 = 16, so 0.16.
			decimal? marketAreaSales = ft.MarketAreaSalesMix * percent;
			decimal? regionSales = ft.RegionSalesMix * percent;
			decimal? dealerSales = ft.DealerSalesMix * percent;
			decimal? marketAreaInventory = ft.MarketAreaInventoryMix * percent;
			
			decimal? targetMix;
			if (formula == TrgMixFx.Fx_1_DS) {
				targetMix = (0.6m * dealerSales).GetValueOrDefault() + (0.4m * marketAreaSales).GetValueOrDefault();
			} else {
				decimal? blended;
				if (formula == TrgMixFx.Fx_2_MS) {
					blended = (0.9m * marketAreaSales).GetValueOrDefault() + (0.1m * regionSales).GetValueOrDefault();
				} else if (formula == TrgMixFx.Fx_3_RS) {
					// Weight grows with market sales; e.g. total 20 and threshold 40 give 0.45.
					decimal? marketWeight = 0.9m * totals.MarketSalesTotal / threshold;
					blended = (marketWeight * marketAreaSales).GetValueOrDefault() + (1 - marketWeight) * regionSales;
				} else {
					decimal? marketWeight = 0.9m * totals.MarketSalesTotal / threshold;
					blended = ((marketWeight * marketAreaSales).GetValueOrDefault() + (1 - marketWeight) * marketAreaInventory).GetValueOrDefault();
				}
				
				// e.g. dealer total 20 and threshold 40 give dealer weight 0.3, leaving 0.7 for
				// the blended value.
				decimal dealerWeight = 0.6m * totals.DealerSalesTotal / threshold;
				targetMix = (dealerWeight * dealerSales).GetValueOrDefault() + (1 - 0.6m * totals.DealerSalesTotal / threshold) * blended;
			}
			
			return Extensions.RoundIfNotNull(targetMix, 3) / percent;
		}
		
		public static TrgMixFx DetermineFormula(ValteFenRecord ft, ValteFen_FamilySegmentTotal totals) {
			int threshold = ft.SummaryOrDetail == "Summary" ? 100 : 40;
			
			// Checks run in order, so dealer sales above the threshold take precedence.
			if (totals.DealerSalesTotal > threshold) {
				return TrgMixFx.Fx_1_DS;
			}
			
			if (totals.MarketSalesTotal > threshold) {
				return TrgMixFx.Fx_2_MS;
			}
			
			if (totals.RegionSalesTotal > totals.MarketInventoryTotal) {
				return TrgMixFx.Fx_3_RS;
			}
			
			return TrgMixFx.Fx_4_MI;
		}
	}
}
