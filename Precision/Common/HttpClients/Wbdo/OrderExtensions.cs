/*
 * Maps WBDO responses onto stored IWbdoOrder records. The list path matches each OrderListResponse
 * to an existing order by CVOS reference, or creates one, and then copies the summary fields. The
 * detail path, SetWbdoDetails, stamps the detail fields, works out amendability and the retail
 * supplement, and ends by calling SetOptions. SetOptions builds the sorted OptionIDs list with
 * FindDefaultOptions and leaves out the component ids already on the order, such as those the
 * summary update writes. Small helpers classify list statuses and compare orders by CVOS
 * reference.
 */
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using Precision.Common.Data;
using Serilog;
using System.Linq;

namespace Precision.Common.HttpClients.Wbdo
{
    public static class OrderExtensions
    {
        /// <summary>
        /// Both download timestamps are set to local now on every call, even when no field changes;
        /// the rest are copied only when they differ. Only Body and Pep take a paired display value
        /// here, and the other component ids are copied alone.
        /// </summary>
        public static void UpdateOrderLevel1(this OrderListResponse response, IWbdoOrder order)
        {
            order.LastSeenInWbdo = DateTime.Now;
            order.SummaryDownloadedOn = DateTime.Now;
            order.ModelYear = (short)response.ModelYear;
            if (order.WbdoCreatedTs != response.CreatedTimestamp)
            {
                order.WbdoCreatedTs = response.CreatedTimestamp;
            }
            if (order.BuildDate != response.BuildDate)
            {
                order.BuildDate = response.BuildDate;
            }
            if (order.BuildWeek != response.BuildWeek)
            {
                order.BuildWeek = response.BuildWeek;
            }
            if (order.Vin != response.Vin)
            {
                order.Vin = response.Vin;
            }
            if (order.PreviewStatus != response.Svsamindicator)
            {
                order.PreviewStatus = response.Svsamindicator;
            }
            if (order.OrderStatus != response.Status)
            {
                order.OrderStatus = response.Status;
            }
            if (order.OrderNumber != response.OrderNo)
            {
                order.OrderNumber = response.OrderNo;
            }
            if (order.Priority != response.Priority)
            {
                order.Priority = response.Priority;
            }
            if (order.OrderType != response.TypeCode)
            {
                order.OrderType = response.TypeCode;
                // Runs after OrderType is assigned, so it works from the new code.
                WbdoTypeCodes.SetOrderTypeName(order);
            }
            if (order.OrderSource != response.OrderSource)
            {
                order.OrderSource = response.OrderSource;
            }
            if (order.MarketOfferingId != response.MofferId)
            {
                order.MarketOfferingId = response.MofferId;
            }
            if (order.BodyID != response.BodyId)
            {
                order.BodyID = response.BodyId;
                order.Body = response.BodySaleCode;
            }
            if (order.EngineID != response.EngineId)
            {
                order.EngineID = response.EngineId;
            }
            if (order.PaintID != response.PaintId)
            {
                order.PaintID = response.PaintId;
            }
            if (order.PepID != response.CodeId)
            {
                order.PepID = response.CodeId;
                order.Pep = response.Code;
            }
            if (order.TransmissionID != response.TransmissionId)
            {
                order.TransmissionID = response.TransmissionId;
            }
            if (order.TrimID != response.TrimId)
            {
                order.TrimID = response.TrimId;
            }
            if (order.WheelbaseID != response.WheelBaseId)
            {
                order.WheelbaseID = response.WheelBaseId;
            }
            // Must stay last: a missing or empty message list clears the order's messages and
            // returns early, so anything placed after this would be skipped for such responses.
            if (response.Messages.IsNullOrEmpty())
            {
                order.Messages = null;
                return;
            }
            if (order.Messages != response.Messages)
            {
                order.Messages = response.Messages;
            }
        }

        /// <summary>
        /// Each response is matched by linear search to the first order with the same
        /// CvosOrderRefId. An unmatched response gets a new T keyed by its reference, with the
        /// vehicle keys applied. The result follows response order and holds only orders that
        /// appear in the response, so stored orders missing from it are not returned. Example:
        /// responses for refs A and B, with orders holding only B, return [new A, updated B].
        /// </summary>
        public static T[] UpdateOrderLevel1<T>(this OrderListResponse[] response, T[] orders, IDealerVehicle vehicle = null) where T : IWbdoOrder, new()
        {
            List<T> wbdoOrders = [];
            foreach (var v in response)
            {
                var orderFromDb = orders.FirstOrDefault(x => x.CvosOrderRefId == v.CvosOrderReference);
                // or create a new one
                if (orderFromDb == null)
                {
                    orderFromDb = new T { CvosOrderRefId = v.CvosOrderReference };
                    orderFromDb.SetVehicleKeys(vehicle);
                }
                v.UpdateOrderLevel1(orderFromDb);
                wbdoOrders.Add(orderFromDb);
            }
            return wbdoOrders.ToArray();
        }

        /// <summary>
        /// Status is compared ignoring case and must be non-null. Example: "Scheduled" gives true;
        /// "Unscheduled - Hold", "saved" or "DRAFT" give false.
        /// </summary>
        public static bool IsAHistoricalOrder(this OrderListResponse order)
        {
            return !order.Status.Contains("Unscheduled", StringComparison.OrdinalIgnoreCase) &&
                   !order.Status.Equals("Saved", StringComparison.OrdinalIgnoreCase) &&
                   !order.Status.Equals("Draft", StringComparison.OrdinalIgnoreCase);
        }
        public static bool IsAnUnscheduledOrder(this OrderListResponse order)
        {
            return order.Status.Contains("UnScheduled", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Awaits the list request, then applies the synchronous array update.
        /// </summary>
        public static async Task<T[]> UpdateOrderLevel1Async<T>(this Task<OrderListResponse[]> response, T[] orders, IDealerVehicle vehicle = null)
            where T : IWbdoOrder, new()
        {
            var responses = await response;
            return responses.UpdateOrderLevel1(orders, vehicle);
        }

        /// <summary>
        /// A null response is returned as is, and the order is left untouched.
        /// </summary>
        public static ConfigForExistResponse SetWbdoDetails(this ConfigForExistResponse response, IDealerVehicle vehicle, IWbdoOrder order, string[] DefaultOptionsToInclude)
        {
            if (response != null)
            {
                order.DetailsDownloadedOn = DateTime.Now;
                // UpdatedTs is assigned even when null, and FeatureHash is recomputed from the
                // response on each call.
                order.UpdatedTs = response.OrderDetails.UpdatedTs;
                order.FeatureHash = response.GetFeatureHash();
                if (order.WbdoCreatedDate2 != response.OrderDetails.CreatedDate)
                {
                    order.WbdoCreatedDate2 = response.OrderDetails.CreatedDate;
                }
                order.SetVehicleKeys(vehicle);
                // A status containing UnScheduled is always amendable. A status starting with
                // Scheduled takes the response flag, which is true when absent, and any other
                // status is not amendable.
                if (order.OrderStatus.Contains("UnScheduled", StringComparison.OrdinalIgnoreCase))
                {
                    order.IsAmendable = true;
                }
                else if (order.OrderStatus.StartsWith("Scheduled", StringComparison.OrdinalIgnoreCase))
                {
                    order.IsAmendable = response.OrderDetails.Amendable;
                }
                else
                {
                    order.IsAmendable = false;
                }
                // Retail orders with no supplement get the placeholder "____" in place of a name.
                if (order.IsRetailOrder())
                {
                    order.RetailCustomerName = response.OrderDetails.Suppl?.CustomerName;
                    if (response.OrderDetails.Suppl == null)
                    {
                        order.RetailCustomerName = "____";
                    }
                }
                // Changes the response itself so that, with NullValueHandling.Ignore, an empty
                // last name is left out of SupplementalJson.
                if (response.OrderDetails.Suppl?.Lastname == string.Empty)
                {
                    response.OrderDetails.Suppl.Lastname = null;
                }
                // A null supplement serializes to the text null.
                order.SupplementalJson = JsonConvert.SerializeObject(response.OrderDetails.Suppl);
                // Runs last, and its result is discarded.
                response.SetOptions(order, DefaultOptionsToInclude);
            }
            return response;
        }

        public static async Task<ConfigForExistResponse> SetWbdoDetails(this Task<ConfigForExistResponse> response, IDealerVehicle vehicle, IWbdoOrder order, string[] DefaultOptionsToInclude)
        {
            return (await response).SetWbdoDetails(vehicle, order, DefaultOptionsToInclude);
        }

        /// <summary>
        /// When the response lists OrderCreatedWithFeatures, its keys are used, dropping entries
        /// whose text starts with less or Ship-Thru, and the method returns true. Otherwise it
        /// falls back to SelectedFeatures and returns false. Either way the allowed defaults are
        /// unioned in, duplicates are dropped, and the ids are sorted and comma-joined. Example:
        /// defaults [B] and selected [C, A, B] give "A,B,C".
        /// </summary>
        public static bool SetOptions(this ConfigForExistResponse response, IWbdoOrder order, string[] DefaultOptionsToInclude)
        {
            var idsToExclude = new string[] { order.BodyID, order.MarketOfferingId, order.PepID, order.EngineID, order.PaintID, order.TransmissionID, order.TrimID, order.WheelbaseID };
            var defaultOpts = FindDefaultOptions(response, DefaultOptionsToInclude);
            if (response.ConfigDetails?.OrderCreatedWithFeatures == null || response.ConfigDetails.OrderCreatedWithFeatures.Count == 0)
            {
                Log.Information("ConfigDetails.OrderCreatedWithFeatures is empty. Searching for selected features");
                var selectedOptions = response.SelectedFeatures.Select(x => x.id).Where(x => !idsToExclude.Contains(x));
                order.OptionIDs = string.Join(",", defaultOpts.Union(selectedOptions).OrderBy(x => x));
            }
            else
            {
                var selectedOptions = response.ConfigDetails.OrderCreatedWithFeatures
                    .Where(x => !x.Value.StartsWith("less", StringComparison.OrdinalIgnoreCase))
                    .Where(x => !x.Value.StartsWith("Ship-Thru", StringComparison.OrdinalIgnoreCase))
                    .Where(x => !idsToExclude.Contains(x.Key))
                    .Select(x => x.Key)
                    .ToArray();
                order.OptionIDs = string.Join(",", defaultOpts.Union(selectedOptions).OrderBy(x => x));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the ids of DEFAULT-state saveable features, matched ignoring case and not
        /// described as less, that also appear in DefaultOptionsToInclude. A null list gives an
        /// empty result. Example: defaults X and Y with list Y and Z return [Y].
        /// </summary>
        private static string[] FindDefaultOptions(ConfigForExistResponse response, string[] DefaultOptionsToInclude)
        {
            var idsToExclude = response.AllSaveableFeatures
            .Where(x => x.State.Equals("Default", StringComparison.OrdinalIgnoreCase))
            .Where(x => !x.Desc.StartsWith("less", StringComparison.OrdinalIgnoreCase))
            .Select(x => x.id)
            .ToHashSet();
            idsToExclude.IntersectWith(DefaultOptionsToInclude ?? []);
            return idsToExclude.ToArray();
        }

        public static bool IsNotStatusSaved(this OrderListResponse response) => !response.IsStatusSaved();

        public static bool IsStatusSaved(this OrderListResponse response)
        {
            return response.Status.Equals("Saved", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Because the comparison is null-safe, two null orders or two null ids count as a match.
        /// </summary>
        public static bool Matches(this IOrder order, IOrder order2) => order?.CvosOrderRefId == order2?.CvosOrderRefId;

        public static bool Matches(this OrderListResponse response, IOrder order) => response?.CvosOrderReference == order?.CvosOrderRefId;

        public static bool Matches(this OrderListResponse response, OrderListResponse order) => response?.CvosOrderReference == order?.CvosOrderReference;

        /// <summary>
        /// Returns the first matching order, or the default value when none match.
        /// </summary>
        public static TOrder SelectMatch<TOrder>(this OrderListResponse response, IEnumerable<TOrder> orders) where TOrder : IOrder => orders.Where(x => response.Matches(x)).FirstOrDefault();
    }
}
