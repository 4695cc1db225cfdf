/*
 * Turns an ExtractVin into a VinDetail row and fills its derived columns. CreateVinDetail copies
 * the plain fields. UpdateFeatureNames renames features through the configuration, with unmapped
 * ones becoming "Extra", and SetFeatures writes them into columns. The Set methods derive
 * Available, Paint2, Powertrain and CatalogCode. SetEntity builds CatalogCode only once Powertrain
 * is filled, so it belongs after SetPowertrain. The other methods change their argument and return
 * it, so calls chain.
 */
using Fatr.Jobs;
using Precision.Common;
using Precision.Common.Data;
using Precision.ValteFen.Shared;
using Serilog;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data;

namespace Precision.Vin.Compiler
{
    public static class CompileVinExtensions
    {
        public static bool HasFeatureCode(this ExtractVin vin, string featureCode)
        {
            // A null code counts as present; otherwise the match is on the feature name,
            // case-insensitively, not on Code.
            if (featureCode == null)
                return true;
            else
                return vin.Features.Any(x => x.Feature.Equals(featureCode, StringComparison.OrdinalIgnoreCase));
        }

        public static ExtractVin IgnoreFeatures(this ExtractVin extractVin, VinConfiguration config)
        {
            extractVin.Features.RemoveWhere(x => config.IgnoreFeatures.Contains(x.Feature, StringComparer.OrdinalIgnoreCase));
            return extractVin;
        }

        public static VinDetail SetFeatures(this VinDetail vin, ExtractVin extractVin)
        {
            // Extra codes B and A give "A,B"; with none, the join is empty and Extra is set to
            // null.
            vin.Extra = extractVin.Features.Where(x => x.Feature == "Extra").Select(x => x.Code).OrderBy(x => x).StringJoin(",");

            if (vin.Extra.IsNullOrEmpty()) vin.Extra = null;


            // Paint codes Y and X become "X,Y"; each group goes to SetVinPropertyIfNull with its
            // feature name as the property name.
            var featureGroups = extractVin.Features
                .Where(x => x.Feature != "Extra")
                .GroupBy(x => x.Feature)
                .Select(x => new { Feature = x.Key, Code = x.Select(c => c.Code).OrderBy(d => d).StringJoin(",") })
                .ToArray();

            foreach (var featureGroup in featureGroups)
                VinConfiguration.SetVinPropertyIfNull(vin, featureGroup.Feature, featureGroup.Code);

            return vin;
        }

        public static VinDetail CreateVinDetail(this ExtractVin vin)
        {
            return new VinDetail
            {
                DealerCode = vin.DealerCode,
                VIN = vin.VIN,
                CreatedDateTime = vin.CreatedDateTime,
                Vehicle = vin.Vehicle,
                ModelYear = vin.ModelYear,
                OrderType = vin.OrderType,
                Status = vin.Status,
                Body = vin.Body,
                EquipmentGroup = vin.EquipmentGroup,
                Engine = vin.Engine,
                CatalogCode = vin.CatalogCode,
                Paint = vin.Paint,
                Trim = vin.Trim,
                Wheelbase = vin.Wheelbase,
                DaysOnLot=vin.DaysOnLot.ToString(),
                DaysAgoSold = vin.DaysAgoSold,
                AllocationWeek = vin.AllocationWeek,
                ScheduledDate =vin.ScheduledDate,
                ProductionDate = vin.ProductionDate,
                ShipDate = vin.ShipDate,
                ArrivalDate = vin.ArrivalDate,
                SoldDate = vin.SoldDate,
                PriorDealer = vin.PriorDealer,
                Trade=vin.Trade,
                OrderSource=vin.OrderSource,
            };
        }

        public static VinDetail SetAvailable(this VinDetail vin)
        {
            // Matching is exact and case-sensitive; any other status, null included, marks the row
            // "x".
            vin.Available = vin.Status switch
            {
                "Sold" => string.Empty,
                "Traded Out" => string.Empty,
                _ => "x"
            };
            return vin;
        }

        public static VinDetail SetPaint2(this VinDetail vin)
        {
            if (vin.Paint2.IsNotNullOrEmpty())
                return vin;

            if (vin.Paint.IsNullOrEmpty())
                return vin;

            // Paint "PX" and TuTone "T1" give "PX/T1"; an existing Paint2 is kept.
            vin.Paint2 = vin.Paint;

            if (vin.TuTone.IsNotNullOrEmpty()) 
                vin.Paint2 += "/" + vin.TuTone;

            return vin;
        }

        public static VinDetail SetPowertrain(this VinDetail vin)
        {
            if (vin.Powertrain.IsNullOrEmpty() 
                && vin.Engine.IsNotNullOrEmpty() 
                && vin.Trans.IsNotNullOrEmpty())
                vin.Powertrain = $"{vin.Engine.Last()}/{vin.Trans.Last()}";

            return vin;
        }

        public static VinDetail SetEntity(this VinDetail vin, VinConfiguration config)
        {
            // With no grouping for this equipment group and body, FirstOrDefault gives null and
            // nothing is appended. Body "W1E" and Powertrain "B/G" give "W1E.B/G", or "W1E.B/G|2"
            // with grouping 2.
            var powertrainGrouping = config.PowertrainGroupings
                .Where(x => x.PepCode == vin.EquipmentGroup && x.BodyCode == vin.Body)
                .Select(x => "|" + x.PTGrouping)
                .FirstOrDefault();

            if (vin.CatalogCode.IsNullOrEmpty() && vin.Powertrain.IsNotNullOrEmpty())
                vin.CatalogCode = $"{vin.Body}.{vin.Powertrain}{powertrainGrouping}";

            return vin;
        }

        public static ExtractVin UpdateFeatureNames(this ExtractVin vin, VinConfiguration config)
        {
            // Renaming changes each feature's hash, so the features go into a new set. Two that
            // end with the same name and code collapse into one, such as two unmapped features
            // with code "A" that both become Extra.
            var set = new HashSet<ExtractVinFeature>();

            foreach (var feature in vin.Features)
            {
                bool foundMatch = false;

                if (config.FeatureToPropertyMapping.TryGetValue(feature.Feature, out var newFeatureName))
                {
                    feature.Feature = newFeatureName;
                    foundMatch = true;
                }
                if (!foundMatch)
                    feature.Feature = "Extra";

                set.Add(feature);
            }

            vin.Features = set;
            return vin;
        }
    }
}
