/*
 * Copies level-one order fields from one IWbdoOrder onto another, assigning each property only
 * when its value differs, so unchanged properties are never written.
 */
using Microsoft.EntityFrameworkCore;
using Precision.Common.Data;
using Serilog;

namespace Precision.Common.HttpClients.Wbdo
{
public static class Extensions
{
	/// <summary>
	/// Each display field travels with its id. OrderTypeName, MarketOffering, Body, Engine, Paint,
	/// Pep, Transmission, Trim and Wheelbase are copied only when the matching id or code differs,
	/// so a changed name under an unchanged id stays as it was. Both orders must be non-null.
	/// </summary>
	[Obsolete("Use OrderListResponse.UpdateOrderLevel1 instead")]
	public static void UpdateLevel1From(this IWbdoOrder order, IWbdoOrder fromOrder)
	{
		// Timestamps, statuses, order number, priority, source and messages are plain copies with
		// no paired field.
		if (order.UpdatedTs != fromOrder.UpdatedTs)
		{
			order.UpdatedTs = fromOrder.UpdatedTs;
		}
		if (order.WbdoCreatedTs != fromOrder.WbdoCreatedTs)
		{
			order.WbdoCreatedTs = fromOrder.WbdoCreatedTs;
		}
		if (order.PreviewStatus != fromOrder.PreviewStatus)
		{
			order.PreviewStatus = fromOrder.PreviewStatus;
		}
		if (order.OrderStatus != fromOrder.OrderStatus)
		{
			order.OrderStatus = fromOrder.OrderStatus;
		}
		if (order.OrderNumber != fromOrder.OrderNumber)
		{
			order.OrderNumber = fromOrder.OrderNumber;
		}
		if (order.Priority != fromOrder.Priority)
		{
			order.Priority = fromOrder.Priority;
		}
		if (order.OrderType != fromOrder.OrderType)
		{
			order.OrderType = fromOrder.OrderType;
			order.OrderTypeName = fromOrder.OrderTypeName;
		}
		if (order.OrderSource != fromOrder.OrderSource)
		{
			order.OrderSource = fromOrder.OrderSource;
		}
		if (order.MarketOfferingId != fromOrder.MarketOfferingId)
		{
			order.MarketOfferingId = fromOrder.MarketOfferingId;
			order.MarketOffering = fromOrder.MarketOffering;
		}
		if (order.BodyID != fromOrder.BodyID)
		{
			order.BodyID = fromOrder.BodyID;
			order.Body = fromOrder.Body;
		}
		if (order.EngineID != fromOrder.EngineID)
		{
			order.EngineID = fromOrder.EngineID;
			order.Engine = fromOrder.Engine;
		}
		if (order.PaintID != fromOrder.PaintID)
		{
			order.PaintID = fromOrder.PaintID;
			order.Paint = fromOrder.Paint;
		}
		if (order.PepID != fromOrder.PepID)
		{
			order.PepID = fromOrder.PepID;
			order.Pep = fromOrder.Pep;
		}
		if (order.TransmissionID != fromOrder.TransmissionID)
		{
			order.TransmissionID = fromOrder.TransmissionID;
			order.Transmission = fromOrder.Transmission;
		}
		if (order.TrimID != fromOrder.TrimID)
		{
			order.TrimID = fromOrder.TrimID;
			order.Trim = fromOrder.Trim;
		}
		if (order.WheelbaseID != fromOrder.WheelbaseID)
		{
			order.WheelbaseID = fromOrder.WheelbaseID;
			order.Wheelbase = fromOrder.Wheelbase;
		}
		if (order.Messages != fromOrder.Messages)
		{
			order.Messages = fromOrder.Messages;
		}
	}
}
}
