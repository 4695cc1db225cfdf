using Newtonsoft.Json;
using Precision.Common.HttpClients.JSONConverters;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Precision.Common.HttpClients.Wbdo
{
    /// <summary>
    /// Result of an order submission, keyed by an order key whose last '-' separated segment is
    /// used as the reported ID.
    /// </summary>
    public class SubmitVehicleOrderResponse
    {
        /// <summary>
        /// Private alias that binds the JSON "saveOrders" object onto the public SubmitOrders
        /// dictionary. If "saveOrders" is absent, SubmitOrders keeps its empty initial dictionary.
        /// If "saveOrders" is null, SubmitOrders becomes null and HasErrors, GetErrors and ToString
        /// would throw.
        /// </summary>
        [JsonProperty("saveOrders", DefaultValueHandling = DefaultValueHandling.Ignore)]
        Dictionary<string, SubmitOrder> SaveOrders
        {
            get { return this.SubmitOrders; }
            set { this.SubmitOrders = value; }
        }
        /// <summary>
        /// False when there are no orders at all.
        /// </summary>
        public bool HasErrors => SubmitOrders.Values.Any(x => !x.Success);

        /// <summary>
        /// Returns one entry per failed order, with its messages joined by CRLF. Example: for key
        /// "SO-201897", "201897" maps to "Wbdo-5 (E) text". Keys that end in the same segment are
        /// merged into one entry. Union also drops lines that are exact duplicates.
        /// </summary>
        public Dictionary<string, string> GetErrors()
        {
            Dictionary<string, string> returnedErrors = new();
            foreach (var order in SubmitOrders.Where(x => !x.Value.Success))
            {
                // A key with no '-' is used whole.
                string key = order.Key.Split('-').Last();
                var error = order.Value;
                // Seeding the entry with an empty string lets the += below append when two orders
                // share the same trailing segment. Note that no separator is placed between their
                // texts.
                returnedErrors.TryAdd(key, "");

                var errors =
                error.Messages.Select(x => $"Wbdo-5 ({x.MessageType}) {x.Message}")
                .Union(error.ServerMessages.Messages.Select(x => $"Wbdo-6 ({x.MessageType}) {x.Message}"));
                returnedErrors[key] += string.Join("\r\n", errors);
            }
            return returnedErrors;
        }
        /// <summary>
        /// Plain text summary of all orders. Only failed orders list their Messages; ServerMessages
        /// are left out of this summary.
        /// </summary>
        public override string ToString()
        {
            string returnValue = "";
            foreach (var response in SubmitOrders)
            {
                returnValue += "cvosID:" + response.Key.Split('-').Last() + " \r\n";
                returnValue += $"\tStateId:{response.Value.StateId} \tSubmitted:{response.Value.Success}";
                if (!response.Value.Success)
                {
                    returnValue += string.Join("\r\n\t", response.Value.Messages.Select(x => x.Message));
                }
                returnValue += "\r\n";
            }
            return returnValue;
        }
        public Dictionary<string, SubmitOrder> SubmitOrders = new();
        /// <summary>
        /// One saved order. "submitStatus" and "saveStatus" both write to Success, so whichever of
        /// the two appears later in the JSON wins.
        /// </summary>
        public class SubmitOrder
        {
            /// <summary>
            /// Shared msg -   StateId key is pk => //SO:201897/VOB202133
            /// </summary>
            [JsonProperty("stateId")]
            public string StateId;

            /// <summary>
            /// Shared msg -   SubmitStatus of true is success any other value or failure mean failure
            /// MessageField "saveStatus":"true" indicates whether the order has been submitted successfully or not
            /// </summary>
            [JsonProperty("submitStatus"), JsonConverter(typeof(StringBoolJsonConverter))]
            public bool Success;

            /// <summary>
            /// Shared msg -    NopSomsStatus Should be  blank but it has all the complete data
            /// </summary>
            [JsonProperty("somsStatus")]
            public string Status;

            /// <summary>
            /// Aka _base_VehicleOrderBaseData_Object
            /// </summary>
            [JsonProperty("vobaseDataType")]
            public OrderDetails BaseDataType;

            /// <summary>
            /// Not shared msg -    ProdSomsStatus  Merges with svo2 793772ww - it has only stateId and the actual data
            /// Shared msg -    NopSomsStatus Should be  blank but it has all the complete data
            /// </summary>
            [JsonProperty("saveStatus"), JsonConverter(typeof(StringBoolJsonConverter))]
            bool saveStatus { get => Success; set => Success = value; }

            /// <summary>
            /// Shared msg -    Not shared msg -    DealerId written in the serverMessages
            /// For success and failure - success is member number and failure is error message and its handled below.
            /// </summary>
            [JsonProperty("message", NullValueHandling = NullValueHandling.Ignore)]
            public List<ErrorMessage> Messages = new List<ErrorMessage>();

            /// <summary>
            /// Not shared msg -    DealerId written in the serverMessages,
            /// Shared msg -    loginId = dealerID => DM INDD sending invalid DealerID and even if its invalid we cannot update this
            /// </summary>
            [JsonProperty("serverMessages", NullValueHandling = NullValueHandling.Ignore)]
            public ServerMessageCollection ServerMessages = new ServerMessageCollection();
        }
        public class ErrorMessage
        {
            [JsonProperty("value")]
            public string Message;
            [JsonProperty("type")]
            public string MessageType;
        }

        public class ServerMessageCollection
        {
            /// <summary>
            /// Joins every server message with '|'. An empty array gives an empty string.
            /// </summary>
            public string GetErrors() => this.Messages.Select(x => $"WbdoSrvError({ x.MessageType }) { x.Message }").StringJoin("|");
            [JsonProperty("serverMessage", NullValueHandling = NullValueHandling.Ignore)]
            public ErrorMessage[] Messages = Array.Empty<ErrorMessage>();
        }

        public class OrderDetails
        {
            [JsonProperty("orderSource")]
            public string OrderSource { get; set; }

            [JsonProperty("dealerOrderNumber")]
            public string DealerOrderNumber { get; set; }

            [JsonProperty("orderSubType")]
            public string OrderSubType { get; set; }

            [JsonProperty("orderCreatedDate")]
            public string OrderCreatedDate { get; set; }

            [JsonProperty("updatedBy")]
            public string UpdatedBy { get; set; }

            [JsonProperty("cvosreferenceId")]
            public string CvosOrderRefId { get; set; }
        }
    }
}
