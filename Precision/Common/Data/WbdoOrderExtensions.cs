/*
 * Copies dealer and vehicle identity from an IDealerVehicle onto an order. It also derives the
 * order's VehicleKey and VehicleCatalogId, using the order's own ModelYear when that is set.
 */
using System;
using System.Linq;

namespace Precision.Common.Data
{
    public static class WbdoOrderExtensions
    {
        public static void SetVehicleKeys(this IWbdoOrder order, IDealerVehicle vehicle)
        {
            // A null vehicle leaves the order unchanged.
            if (vehicle == null) return;
            order.DealerID = vehicle.DealerID;
            order.DealerCode = vehicle.DealerCode;
            order.VehicleName = vehicle.Name;
            order.Brand = vehicle.Brand;
            order.ModelLineId = vehicle.ModelLineId;
            if (order.ModelYear > 0)
            {
                order.VehicleKey = $"{vehicle.Name}|{order.ModelYear}";
                // The first three dash-separated tokens of CatalogId are dropped and the rest
                // kept. For example, "a-b-c-x-y" with ModelLineId 12 and ModelYear 7 gives
                // "WANAB-12-7-x-y". With fewer than four tokens the suffix is empty and the id
                // ends in "-".
                string[] catalogTokens = vehicle.CatalogId.Split('-').Skip(3).ToArray();
                string catalogSuffix = string.Join("-", catalogTokens);
                order.VehicleCatalogId = $"WANAB-{vehicle.ModelLineId}-{order.ModelYear}-{catalogSuffix}";
            }
            else
            {
                order.VehicleKey = vehicle.VehicleKey;
                order.VehicleCatalogId = vehicle.CatalogId;
            }
        }
    }
}
