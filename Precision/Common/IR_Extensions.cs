/*
 * Decides whether an order qualifies as IR for a given dealer vehicle. Both overloads require the
 * vehicle to have IsIR set and a non-null IRStartDate, and the order date to be on or after that
 * start date. The vehicle name, together with its PEP or body code, must also miss the fixed lists
 * checked in IsLightning, IsRaptor and IsDarkHorse.
 */
using Precision.Common.Data;

namespace Precision.Common;

public static class IR_Extensions
{
    public static bool IsIREnabled(this IWbdoOrder order, IDealerVehicle vehicle)
    {
        if (vehicle.IsIR)
        {
            if (vehicle.IRStartDate != null)
            {
                // Wbdo orders must also have OrderType "1707"; any other type returns false.
                return (order.WbdoCreatedTs >= vehicle.IRStartDate && order.OrderType == "1707" && !IsLightning(order.VehicleName, order.Pep) && !IsRaptor(order.VehicleName, order.Body) && !IsDarkHorse(order.VehicleName, order.Body));
            }
        }

        return false;
    }

    public static bool IsIREnabled(this AnalystOrder order, IDealerVehicle vehicle)
    {
        if (vehicle.IsIR)
        {
            if (vehicle.IRStartDate != null)
            {
                // An order with no CreatedOn is dated today, so it qualifies once today reaches
                // IRStartDate.
                var timeStamp = order.CreatedOn ?? DateTime.Today;
                return (timeStamp >= vehicle.IRStartDate && !IsLightning(order.VehicleName, order.Pep) && !IsRaptor(order.VehicleName, order.Body) && !IsDarkHorse(order.VehicleName, order.Body));
            }
        }

        return false;
    }

    private static bool IsLightning(string vehicleName, string pep)
    {
        return vehicleName == "F-150" && new[] { "110A", "311A", "312A", "510A", "511A", "710A" }.Any(x => x == pep);
    }

    private static bool IsRaptor(string vehicleName, string body)
    {
        // Vehicle names compare case-sensitively, so "Ranger" never matches here, while body codes
        // ignore case. body is read only when the name matches.
        if (vehicleName == "RANGER" && body.Equals("R4L", StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }
        if (vehicleName == "F-150" && body.Equals("W1R", StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }
        if (vehicleName == "Bronco" && body.Equals("E0R", StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        return false;
    }

    private static bool IsDarkHorse(string vehicleName, string body)
    {
        if (vehicleName == "MUSTANG" && body.Equals("P8R", StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        return false;
    }
}
