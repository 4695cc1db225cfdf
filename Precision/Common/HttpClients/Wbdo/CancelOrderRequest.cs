/*
 * Shapes the body of an order cancellation request and reads the status of each order from the
 * reply. The request constructor turns each AnalystOrder into a CancelOrder entry. Catalog, order
 * and reference fields are copied from the order, and the vehicle line and model year are derived
 * from its catalog id. Protected fields with JsonProperty add the sales code, the status, the
 * timestamp and the brand to each entry. The response maps string keys to per-order results.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Precision.Common.HttpClients.Wbdo
{
    public class CancelOrderRequest
    {
        /// <summary>
        /// With no orders passed, Cancellations is an empty array rather than null.
        /// </summary>
        public CancelOrderRequest(params Data.AnalystOrder[] orders)
        {
            Cancellations = orders.Select(x => new CancelOrder(x)).ToArray();
        }
        [JsonProperty("cancelBeanList")]
        public CancelOrder[] Cancellations { get; set; }

        public class CancelOrder
        {
            public CancelOrder(Data.AnalystOrder order)
            {
                VehicleCatalogID = order.VehicleCatalogId;
                OrderNumber = order.OrderNumber;
                CvosOrderRefId = order.CvosOrderRefId;
                // Both values come from the catalog id, so VehicleCatalogId must be set on the
                // order.
                VehicleLine = order.VehicleCatalogId.GetVehicleLine();
                ModelYear = order.VehicleCatalogId.GetModelYear();
            }

            [JsonProperty("catalogId", NullValueHandling = NullValueHandling.Ignore)]
            public string VehicleCatalogID { get; set; }
            [JsonProperty("dealerOrderNumber")]
            public string OrderNumber { get; set; }
            [JsonProperty("orderReference")]
            public string CvosOrderRefId { get; set; }

            [JsonProperty("vehicleLine")]
            public string VehicleLine { get; set; }
            [JsonProperty("modelYear")]
            public int ModelYear { get; set; }

            [JsonProperty("stateId")]
            protected readonly string StateId;
            [JsonProperty("salesCode")]
            protected readonly string SalesCode = "«DealerSalesCode»";
            [JsonProperty("status")]
            protected readonly string OrderStatus = "SAVED";
            /// <summary>
            /// Captured when the entry is built, in local time with its offset, not when it is
            /// sent.
            /// </summary>
            [JsonProperty("updatedTimeStamp")]
            protected DateTimeOffset UpdatedTimeStamp = DateTimeOffset.Now;
            [JsonProperty("brand")]
            protected readonly string Brand = "«BrandId»";
        }
    }

    public class CancelOrderResponse
    {
        /// <summary>
        /// Dictionary of per-order results, keyed by the strings in the reply's cancelResponseMap.
        /// </summary>
        [JsonProperty("cancelResponseMap")]
        public CancelResponseMap Status { get; set; }

        public class CancelResponseMap : Dictionary<string, CancelOrderStatus>
        {

        }
        public class CancelOrderStatus
        {
            [JsonProperty("somsStatus")]
            public string SomsStatus { get; set; }
            [JsonProperty("message")]
            public object[] Message { get; set; }
            [JsonProperty("stateId")]
            public string StateId { get; set; }
            [JsonProperty("orderReferenceId")]
            public string CvosOrderRefId { get; set; }
            [JsonProperty("cancelStatus")]
            public string CancelStatus { get; set; }
            /// <summary>
            /// True only for the exact code "S". Null, "s" or any other value counts as failure.
            /// </summary>
            public bool Success
            {
                get => CancelStatus == "S";
            }
            /// <summary>
            /// With NullValueHandling.Ignore, a JSON null leaves the empty default collection in
            /// place, so readers can skip a null check.
            /// </summary>
            [JsonProperty("serverMessages", NullValueHandling = NullValueHandling.Ignore)]
            public SubmitVehicleOrderResponse.ServerMessageCollection ServerMessages = new SubmitVehicleOrderResponse.ServerMessageCollection();


        }
    }
}
