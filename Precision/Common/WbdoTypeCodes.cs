/*
 * Classifies orders by their type code string against fixed code lists and sets a display name
 * from the result. The string overloads substitute "NULL" for a null code, which no list holds, so
 * a missing code is never retail, stock or fleet. The extension overloads read OrderType or
 * TypeCode and delegate to the string overloads. SetOrderTypeName tries stock, then retail, then
 * fleet, and otherwise copies the raw code.
 */
using System.Diagnostics.CodeAnalysis;
using Precision.Common.Data;
using Precision.Common.HttpClients.Wbdo;

namespace Precision.Common;

[ExcludeFromCodeCoverage(Justification = "TypeCodes")]
public static class OrderTypeNames
{
    public static string STOCK = "Stock";
    public static string RETAIL = "Retail";
    public static string DEMO = "Demonstrator";
    public static string FLEET = "Fleet";
}

[ExcludeFromCodeCoverage(Justification = "TypeCodes")]
public static class WbdoTypeCodes
{
    private static readonly string[] FLEET_ORDERS = ["0", "1678", "1686", "1687", "1688", "1689", "1690", "1691", "1692", "1693", "1694", "1695", "10130"]; //TypeCode 10130 (Pilot) is incorrect, it's not marked as Fleet, but should be
    public static string[] RETAIL_ORDERS = ["1675", "1710", "1677", "1684", "1701", "1702", "1703"];
    public static string[] STOCK_ORDERS = ["1707", "1708"];
    /// <summary>
    /// Lists every fleet code except "0", as one string separated by a comma and a space.
    /// </summary>
    public const string EXCLUDED_FLEET_VEHICLES = "1678, 1686, 1687, 1688, 1689, 1690, 1691, 1692, 1693, 1694, 1695, 10130";

    public static bool IsRetailOrder(this IWbdoOrder order)
    {
        return IsRetailOrder(order?.OrderType);
    }

    public static bool IsNotRetailOrder(this OrderListResponse order)
    {
        return !IsRetailOrder(order?.TypeCode);
    }

    public static bool IsStockOrder(this IWbdoOrder order)
    {
        // A null order falls back to "1707", a stock code, so it counts as stock, though
        // IsRetailOrder and IsFleetOrder return false for it.
        return IsStockOrder(order?.OrderType ?? "1707");
    }

    public static bool IsFleetOrder(this IWbdoOrder order)
    {
        return IsFleetOrder(order?.OrderType);
    }

    public static bool IsRetailOrder(string typeCode)
    {
        return RETAIL_ORDERS.Contains(typeCode ?? "NULL");
    }

    public static bool IsStockOrder(string typeCode)
    {
        return STOCK_ORDERS.Contains(typeCode ?? "NULL");
    }

    public static bool IsFleetOrder(string typeCode)
    {
        return FLEET_ORDERS.Contains(typeCode ?? "NULL");
    }

    public static bool IsNewOrder(this IWbdoOrder order)
    {
        return order.CvosOrderRefId.StartsWith('-');
    }

    public static void SetOrderTypeName(this IWbdoOrder order)
    {
        if (IsStockOrder(order))
        {
            order.OrderTypeName = OrderTypeNames.STOCK;
        }
        else if (IsRetailOrder(order))
        {
            order.OrderTypeName = OrderTypeNames.RETAIL;
        }
        else if (IsFleetOrder(order.OrderType))
        {
            order.OrderTypeName = OrderTypeNames.FLEET;
        }
        else
        {
            // A code in no list is kept as it is; for example, "9999" becomes OrderTypeName
            // "9999".
            order.OrderTypeName = order.OrderType;
        }
    }
}
