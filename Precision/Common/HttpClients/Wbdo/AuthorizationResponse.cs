/*
 * Holds the dealer's authorization and configuration settings as returned in JSON, and answers
 * per-vehicle questions from them. Most members are flags and strings bound straight from the
 * payload. IsYCodeOrder parses the pipe-delimited YCodeVLsList into a lookup the first time it is
 * called and keeps it for later calls. IsMarketOfferBasedOrdering goes through
 * TryGetFitnessVLProperty, which looks up the vehicle's model-and-year key in FitnessVlConfigs.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Precision.Common.HttpClients.Wbdo
{
    public class AuthorizationResponse
    {
        [JsonProperty("salesCode")]
        public string SalesCode { get; set; }

        [JsonProperty("salesCodeName")]
        public string SalesCodeName { get; set; }

        [JsonProperty("market")]
        public string Market { get; set; }

        [JsonProperty("viewFlag")]
        public bool ViewFlag { get; set; }

        [JsonProperty("submitFlag")]
        public bool SubmitFlag { get; set; }

        [JsonProperty("configureFlag")]
        public bool ConfigureFlag { get; set; }

        [JsonProperty("deleteWIPFlag")]
        public bool DeleteWipFlag { get; set; }

        [JsonProperty("delUnschFlag")]
        public bool DelUnschFlag { get; set; }

        [JsonProperty("defaultLocale")]
        public object DefaultLocale { get; set; }

        [JsonProperty("viewWholesaleFlag")]
        public bool ViewWholesaleFlag { get; set; }

        [JsonProperty("manageWholesale")]
        public bool ManageWholesale { get; set; }

        [JsonProperty("zoneManagerWholesale")]
        public bool ZoneManagerWholesale { get; set; }

        [JsonProperty("viewWholesale")]
        public bool ViewWholesale { get; set; }

        [JsonProperty("viewRetailFlag")]
        public bool ViewRetailFlag { get; set; }

        [JsonProperty("brandMap")]
        public BrandMap BrandMap { get; set; }

        [JsonProperty("viewPlanFlag")]
        public bool ViewPlanFlag { get; set; }

        [JsonProperty("saveWIPFlag")]
        public bool SaveWipFlag { get; set; }

        [JsonProperty("msgAdminFlag")]
        public bool MsgAdminFlag { get; set; }

        [JsonProperty("errorMessage")]
        public object ErrorMessage { get; set; }
        [JsonProperty("locale")]
        public string Locale { get; set; }
        [JsonProperty("realRegion")]
        public string RealRegion { get; set; }
        [JsonProperty("requireNarrativeShip")]
        public bool RequireNarrativeShip { get; set; }
        [JsonProperty("previousModelYear")]
        public string PreviousModelYear { get; set; }

        [JsonProperty("vehLineList")]
        public string VehLineList { get; set; }

        [JsonProperty("yCodeVLsList")]
        public string YCodeVLsList { get; set; }

        [JsonProperty("scheduledOrderAmendments")]
        public string ScheduledOrderAmendments { get; set; }
        /// <summary>
        /// Cache of the parsed YCodeVLsList. It is private and has no JsonProperty, so Newtonsoft
        /// leaves it unbound; it stays null until IsYCodeOrder first runs.
        /// </summary>
        private Dictionary<string, HashSet<string>> _YCodeVLsListMap;
        /// <summary>
        /// Tells whether the vehicle's type is listed in YCodeVLsList for the vehicle's year. The
        /// parsed map is built once, so any later change to YCodeVLsList is not seen by this
        /// method.
        /// </summary>
        public bool IsYCodeOrder(Common.Data.IVehicle vehicle)
        {
            if (_YCodeVLsListMap == null)
            {
                // Turns "ABC-2023,2024|XYZ-2024" into {ABC: {2023, 2024}, XYZ: {2024}}.
                // YCodeVLsList must be non-null, and every segment needs a "-" with the years
                // after it. A key that appears twice makes ToDictionary throw.
                _YCodeVLsListMap = YCodeVLsList.Split("|")
                    .Select(CreateKeyValuePair)
                    .ToDictionary(x => x.Key, y => y.Value);
            }
            KeyValuePair<string, HashSet<string>> CreateKeyValuePair(string value)
            {
                // Only the parts before the first "-" and between the first and second "-" are
                // used, so any text after a second "-" is dropped.
                var splitValue = value.Split("-");
                return new(key: splitValue[0],
                           value: new HashSet<string>(splitValue[1].Split(",")));
            }

            // Vehicle types that are not in the list return false rather than throwing.
            if (_YCodeVLsListMap.TryGetValue(vehicle.VehicleType, out var yCodeEnabledYears))
            {
                // Compares the year as text, so the list must hold plain digits with no spaces:
                // "2024" matches, " 2024" does not.
                return yCodeEnabledYears.Contains(vehicle.Year.ToString());
            }
            else
            {
                return false;
            }

        }

        /// <summary>
        /// True only when the vehicle has a fitness config and its MarketOfferBasedOrdering is
        /// exactly "TRUE". The comparison is case-sensitive, so "true" returns false.
        /// </summary>
        public bool IsMarketOfferBasedOrdering(Common.Data.IVehicle vehicle)
        {
            return TryGetFitnessVLProperty(vehicle, out var fitnessVehicle)
                   && fitnessVehicle.MarketOfferBasedOrdering == "TRUE";
        }

        /// <summary>
        /// Looks up vehicle.ModelAndYear in FitnessVlConfigs, which must be non-null. A missing key
        /// returns false with fitnessVehicle set to null.
        /// </summary>
        public bool TryGetFitnessVLProperty(Common.Data.IVehicle vehicle, out FitnessVehicle fitnessVehicle)
        {
            return FitnessVlConfigs.TryGetValue(vehicle.ModelAndYear, out fitnessVehicle);
        }

        [JsonProperty("requireWholesale")]
        public bool RequireWholesale { get; set; }

        [JsonProperty("foreignSourcedVlList")]
        public string ForeignSourcedVlList { get; set; }

        [JsonProperty("restrictScheduledAmend")]
        public string RestrictScheduledAmend { get; set; }

        [JsonProperty("fitnessVLConfigs")]
        public Dictionary<string, FitnessVehicle> FitnessVlConfigs { get; set; }

        [JsonProperty("naSimsFlag")]
        public bool NaSimsFlag { get; set; }

        [JsonProperty("somWholesale")]
        public bool SomWholesale { get; set; }

        [JsonProperty("cxrcmUrl")]
        public Uri CxrcmUrl { get; set; }

        [JsonProperty("cxrcmServiceUrl")]
        public Uri CxrcmServiceUrl { get; set; }

        [JsonProperty("cxrcmVehicleLines")]
        public string CxrcmVehicleLines { get; set; }

        [JsonProperty("cxrcmDealers")]
        public object CxrcmDealers { get; set; }

        [JsonProperty("onlineOrderSource")]
        public string OnlineOrderSource { get; set; }

        [JsonProperty("fleetVehicles")]
        public string FleetVehicles { get; set; }

        [JsonProperty("fleetDealers")]
        public string FleetDealers { get; set; }

        [JsonProperty("lanromexSiteCode")]
        public object LanromexSiteCode { get; set; }

        /// <summary>
        /// Settings keyed by a string from the payload. Each entry gives vehicle and order-type
        /// lists plus a cutoff created date.
        /// </summary>
        [JsonProperty("inventoryReframing")]
        public Dictionary<string, InventoryReframingConfig> InventoryReframing { get; set; }

        [JsonProperty("companySalesCodes")]
        public string CompanySalesCodes { get; set; }

        [JsonProperty("dioVLsList")]
        public string DioVLsList { get; set; }

        [JsonProperty("fleetUser")]
        public bool FleetUser { get; set; }

        [JsonProperty("lbldealer")]
        public bool Lbldealer { get; set; }

        [JsonProperty("lanromexDealer")]
        public bool LanromexDealer { get; set; }

        [JsonProperty("zalberixDealer")]
        public bool ZalberixDealer { get; set; }

        [JsonProperty("localeValid")]
        public bool LocaleValid { get; set; }

    }

    public class BrandMap
    {
        [JsonProperty("LANROMEX")]
        public string Lanromex { get; set; }
    }

    public class FitnessVehicle
    {
        [JsonProperty("catalogDrivenFeatureGroup")]
        public string CatalogDrivenFeatureGroup { get; set; }

        [JsonProperty("restrictStockOrderCreation")]
        public string RestrictStockOrderCreation { get; set; }

        [JsonProperty("restrictRetailToStockAmendmentForUnsch")]
        public string RestrictRetailToStockAmendmentForUnsch { get; set; }

        [JsonProperty("entityBasedVL")]
        public string EntityBasedVL { get; set; }

        [JsonProperty("amendableFeatureFamilies")]
        public string AmendableFeatureFamilies { get; set; }

        [JsonProperty("restrictRetailOrderCreation")]
        public string RestrictRetailOrderCreation { get; set; }

        /// <summary>
        /// Private but marked with JsonProperty, so deserialization still fills it even though
        /// outside code cannot read it.
        /// </summary>
        [JsonProperty("wholesaleActive")]
        private string WholesaleActive { get; set; }

        [JsonProperty("marketOfferBasedOrdering")]
        public string MarketOfferBasedOrdering { get; set; }

        [JsonProperty("zalberixBlackLableCodeForWhs")]
        public string ZalberixBlackLableCodeForWhs { get; set; }
    }

    public class InventoryReframingConfig
    {
        [JsonProperty("vehicles")]
        public string Vehicles { get; set; }

        [JsonProperty("orderTypes")]
        public string OrderTypes { get; set; }

        [JsonProperty("orderCreatedDate")]
        public DateTime OrderCreatedDate { get; set; }
    }
}
