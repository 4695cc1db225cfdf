using Newtonsoft.Json;
using Precision.Common.Data;
using System.Collections.Generic;
using System;
using System.Linq;

namespace Precision.Common.HttpClients.Wbdo
{
    /// <summary>
    /// Request body for submitting vehicle orders. Only the order list and the cache list are
    /// written to JSON; the dealer key members exist to satisfy IDealerKey and are never
    /// serialized.
    /// </summary>
    public class SubmitVehicleOrderRequest : IDealerKey
    {
        #region inherited
        /// <summary>
        /// Ignored by the serializer, so the dealer is identified in the payload only through the
        /// per-order fields, not through this value.
        /// </summary>
        [JsonIgnore]
        public int DealerID { get; set; }

        /// <summary>
        /// Not the same as VehicleOrder.DealerCode, which is serialized as "dealerCode" and is
        /// always sent as an empty string.
        /// </summary>
        [JsonIgnore]
        public string DealerCode { get; set; }
        #endregion

        /// <summary>
        /// Order Information
        /// </summary>
        [JsonProperty("vehicleOrderBeanList")]
        public List<VehicleOrder> VehicleOrderList = new List<VehicleOrder>();

        /// <summary>
        /// ConfiGdata used to populate Cmee vehicle object.
        /// </summary>
        public List<CacheInfo> CacheInfoList = new List<CacheInfo>();

        /// <summary>
        /// One order entry. Members marked JsonRequired must be non-null when the request is
        /// serialized, or Newtonsoft.Json throws. Several of those members have no initializer and
        /// must be set by the caller, including BrandID, CatalogId, DealerOrderNumber,
        /// OrderCreatedDate, OrderSource, PriorityCode, StateId and VehicleLine. Private readonly
        /// members are still written because they carry JsonProperty, so they always go out with
        /// their initial values.
        /// </summary>
        public class VehicleOrder
        {
            /// <summary>
            /// This has been added to support NAEU market and not needed by NAFO-THAILAND or NALA market ordering.
            /// <see cref="NAEU.SVO Order Screen Spec v1.3"/>
            /// </summary>
            [JsonProperty("bodyWERSCode", NullValueHandling = NullValueHandling.Ignore)]
            public string BodyWERSCode;

            /// <summary>
            /// Representing the Market Brand, NL or MU.
            /// </summary>
            [JsonProperty("brand"), JsonRequired]
            public string BrandID;

            /// <summary>
            /// Vehicle Level VVC of A1DV or Head Entity
            /// </summary>
            [JsonProperty("catalogId"), JsonRequired]
            public string CatalogId;

            /// <summary>
            /// Container of custom order builder require features.
            /// <see cref="NAMO_VINQualifiedAndWERSF"/>, NA also transact on this.
            /// </summary>
            [JsonProperty("constraintFeatures", NullValueHandling = NullValueHandling.Ignore)]
            readonly object ConstraintFeatures;

            //This ID is for TH, NAEU will have this set to empty until SVO v1.7
            [JsonProperty("cvosRefId", NullValueHandling = NullValueHandling.Ignore)]
            public string CvosRefId;

            /// <summary>
            /// This has been added to support NAEU market and not needed by NAFO-THAILAND or NALA market ordering.
            /// <see cref="NAEU.SVO Order Screen Spec v1.3"/>
            /// </summary>
            [JsonProperty("dealerOrderNumber"), JsonRequired]
            public string DealerOrderNumber;
            
            /// <summary>
            /// Event code for EUMKTF-Orders, for NAEU OFS.
            /// <see cref="NAEU.SVO Order Screen Spec v1.3"/>
            /// </summary>
            [JsonProperty("event")]
            public string Event;
            /// <summary>
            /// Derived from Event and serialized as well. It is true whenever Event holds any text,
            /// and false when Event is null or empty, for example "eventOverrideRequired": false
            /// when no event is given.
            /// </summary>
            [JsonProperty("eventOverrideRequired")]
            bool EventOverrideRequired => !string.IsNullOrEmpty(Event);

            /// <summary>
            /// Name of the user not required, TH will have NO_NAME, NAFO mkt will have username of the dealer
            /// and the empty userName is for NAFO-IND.
            /// <see cref="NAMO_VINQualifiedAndWERSF"/>
            /// </summary>
            [JsonProperty("ackCode")]
            readonly string AckCode = string.Empty;

            /// <summary>
            /// Name of the user not required, TH will have NO_NAME, NAFO mkt will have username of the dealer
            /// and the empty userName is for NAFO-IND.
            /// <see cref="NAMO_VINQualifiedAndWERSF"/>
            /// </summary>
            [JsonProperty("ackValue")]
            readonly string AckValue = string.Empty;

            /// <summary>
            /// This is requested by NALA now hence making this readonly.
            /// <see cref="NAMO_SVORequestNoAckCodeAckValue"/>
            /// </summary>
            [JsonProperty("dealerCode")]
            readonly string DealerCode = string.Empty;

            /// <summary>
            /// This has been added to support NAEU market and not needed by NAFO-THAILAND or NALA market ordering.
            /// <see cref="NAEU.SVO Order Screen Spec v1.3"/>
            /// </summary>
            [JsonProperty("endUserFin")]
            readonly string endUserFin = string.Empty;

            /// <summary>
            /// Aka SeriesCode
            /// <see cref="NAMO_VINQualifiedAndWERSF"/>, also NAEU supports this as there call it trim,
            /// NA also transact on this.
            /// </summary>
            [JsonProperty("market"), JsonRequired]
            public readonly string Market = "«Market»";

            /// <summary>
            /// This is requested by NALA now hence making this readonly.
            /// <see cref="NAMO_SVORequestNoAckCodeAckValue"/>
            /// </summary>
            [JsonProperty("marketCode"), JsonRequired]
            public readonly string MarketCode = "«MarketShort»";

            /// <summary>
            /// Vehicle Order Computed Hash. (WERSCode, VIN, UpdateTimeStamp?)
            /// <see cref="NAMO_VINQualifiedAndWERSF"/>, also NAEU supports this
            /// NA also transact on this.
            /// </summary>
            [JsonProperty("msgDigest"), JsonRequired]
            readonly string MsgDigest = string.Empty;

            /// <summary>
            /// This has been added to support NAEU market and not needed by NAFO-THAILAND or NALA market ordering.
            /// <see cref="NAEU.SVO Order Screen Spec v1.3"/>
            /// </summary>
            [JsonProperty("orderingFin")]
            readonly string OrderingFin = string.Empty;

            /// <summary>
            /// This has been added to support NAEU market and not needed by NAFO-THAILAND or NALA market ordering.
            /// <see cref="NAEU.SVO Order Screen Spec v1.3"/>
            /// </summary>
            [JsonProperty("orderingFinOrderType")]
            readonly string OrderingFinOrderType = string.Empty;

            /// <summary>
            /// This has been added to support NAEU market and not needed by NAFO-THAILAND or NALA market ordering.
            /// <see cref="NAEU.SVO Order Screen Spec v1.3"/> and <see cref="NA_VehicleOrder"/>
            /// </summary>
            [JsonProperty("orderSubType"), JsonRequired]
            public string OrderSubType = "1707";

            /// <summary>
            /// This has been added to support NAEU market and not needed by NAFO-THAILAND or NALA market ordering.
            /// <see cref="NAEU.SVO Order Screen Spec v1.3"/>
            /// </summary>
            [JsonProperty("poNumber")]
            readonly string PoNumber = string.Empty;

            /// <summary>
            /// This is requested by NALA now hence making this readonly.
            /// <see cref="NAMO_SVORequestNoAckCodeAckValue"/>
            /// </summary>
            [JsonProperty("salesCode")]
            public readonly string SalesCode = "«DealerSalesCode»";

            /// <summary>
            /// Schedule Status sent by vehicle order system.
            /// <see cref="NAMO_SVORequestNoAckCodeAckValue"/>, also NAEU supports this
            /// NA also transact on this.
            /// </summary>
            [JsonProperty("somsStatus", NullValueHandling = NullValueHandling.Ignore)]
            public string SomsStatus = "UNSCHEDULED";

            /// <summary>
            /// This is used for SOBing so make sure its mapped in json and accessible.
            /// </summary>
            [JsonProperty("statusCode"), JsonRequired]
            public string StatusCode = string.Empty;

            /// <summary>
            /// This has been added to support NAEU market and not needed by NAFO-THAILAND or NALA market ordering.
            /// <see cref="NAEU.SVO Order Screen Spec v1.3"/>
            /// </summary>
            [JsonProperty("customerId")]
            public string Retail_CustomerId = string.Empty;

            /// <summary>
            /// This has been added to support NAEU market and not needed by NAFO-THAILAND or NALA market ordering.
            /// <see cref="NAEU.SVO Order Screen Spec v1.3"/>
            /// </summary>
            [JsonProperty("dealerEmailAddress")]
            public string Retail_DealerEmailAddress = string.Empty;

            /// <summary>
            /// This has been added to support NAEU market and not needed by NAFO-THAILAND or NALA market ordering.
            /// <see cref="NAEU.SVO Order Screen Spec v1.3"/>
            /// </summary>
            [JsonProperty("firstName")]
            public string Retail_FirstName = string.Empty;

            /// <summary>
            /// This has been added to support NAEU market and not needed by NAFO-THAILAND or NALA market ordering.
            /// <see cref="NAEU.SVO Order Screen Spec v1.3"/>
            /// </summary>
            [JsonProperty("lastName")]
            public string Retail_LastName = string.Empty;

            /// <summary>
            /// Mixed in CacheInfo/Catalog_VehicleDetails info, not sure if this is important.
            /// <see cref="NAMO_VINQualifiedAndWERSF"/>
            /// </summary>
            [JsonProperty("lockEntityFamily", NullValueHandling = NullValueHandling.Ignore)]
            public string LockEntityFamily;

            /// <summary>
            /// This has been added to support NAEU market and not needed by NAFO-THAILAND or NALA market ordering.
            /// <see cref="NAEU.SVO Order Screen Spec v1.3"/>
            /// </summary>
            [JsonProperty("modelYear"), JsonRequired]
            public int ModelYear;

            /// <summary>
            /// This has been added to support NAEU market and not needed by NAFO-THAILAND or NALA market ordering.
            /// <see cref="NAEU.SVO Order Screen Spec v1.3"/>
            /// </summary>
            [JsonProperty("orderCreatedDate"), JsonRequired]
            public string OrderCreatedDate;

            /// <summary>
            /// Order Type, Should be set to 2 by default.
            /// <see cref="NAMO_VINQualifiedAndWERSF"/>, also NAEU supports this as ODR_ORD_SRC
            /// NA also transact on this.
            /// </summary>
            [JsonProperty("orderSource"), JsonRequired]
            public string OrderSource;

            /// <summary>
            /// Schedule Priority  Code
            /// <see cref="NAMO_VINQualifiedAndWERSF"/>, also NAEU supports this
            /// NA also transact on this.
            /// </summary>
            [JsonProperty("priorityCode"), JsonRequired]
            public string PriorityCode;

            /// <summary>
            /// This has been added to support NAEU market and not needed by NAFO-THAILAND or NALA market ordering.
            /// <see cref="NAEU.SVO Order Screen Spec v1.3"/>
            /// </summary>
            [JsonProperty("restrictToSubmit")]
            readonly string RestrictToSubmit;

            /// <summary>
            /// Marks it a Scheduled Order.
            /// <see cref="NAMO_VINQualifiedAndWERSF"/>, also NAEU supports this
            /// NA also transact on this.
            /// </summary>
            [JsonProperty("scheduledOrderFlag")]
            readonly bool ScheduledOrderFlag;

            /// <summary>
            /// Selected features in key/value pair of features with wersbuckets and index.
            /// <see cref="NAMO_VINQualifiedAndWERSF"/>
            /// </summary>
            [JsonProperty("selInclFeatures")]
            public object SelInclFeatures;

            //This ID is for TH, NAEU will have this set to empty until SVO v1.7
            [JsonProperty("sobRefId", NullValueHandling = NullValueHandling.Ignore)]
            public string SobRefId;

            /// <summary>
            /// This has been added to support NAEU market and not needed by NAFO-THAILAND or NALA market ordering.
            /// <see cref="NAEU.SVO Order Screen Spec v1.3"/>
            /// </summary>
            [JsonProperty("stateId"), JsonRequired]
            public string StateId;

            /// <summary>
            /// Order.LastUpdateTimeStamp
            /// </summary>
            [JsonProperty("updatedTimeStamp"), JsonRequired]
            public DateTime UpdatedTimeStamp;

            /// <summary>
            /// This has been added to support NAEU market and not needed by NAFO-THAILAND or NALA market ordering.
            /// <see cref="NAEU.SVO Order Screen Spec v1.3"/>
            /// </summary>
            [JsonProperty("vehicleLine"), JsonRequired]
            public string VehicleLine;

            /// <summary>
            /// Sets LockEntityFamily only when the vehicle has an entity. Otherwise the field stays
            /// null and is left out of the JSON because of NullValueHandling.Ignore. The method
            /// assumes vehicle is not null.
            /// </summary>
            public void SetLockEntityFamily(IVehicle vehicle)
            {
                // The family is needed so that an exact match is made instead of a generic order
                // being picked up.
                if (vehicle.HasEntity)
                {//VIN7 is the info needed from Vehicle, and this also comes from entbuckets, however this entbucket info is not included in af:Arr
                    //LockEntity is required for the exact match (otherwise generic orders gets picked up).
                    LockEntityFamily = "YZP";
                }
            }
        }
    }
}
