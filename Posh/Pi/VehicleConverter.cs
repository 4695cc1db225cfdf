/*
 * Extension methods that map compiler dealer vehicles into Posh DealerVehicle rows, attach a
 * dealer's details to those rows, and map the rows on into Fatr Vehicle objects.
 */
using Posh.Data;

using Precision.Common;
using Precision.Common.Data;

namespace Posh.Pi
{
  internal static class VehicleConverter
  {
    public static DealerVehicle[] ConvertToPoshDealerVehicles(this ObservableSalesDealer dealer, ValteFen.Compiler.Data.DealerVehicle[] vehicles)
    {
      var vehicleModels = vehicles.ConvertToPoshVehicles();

      foreach (var vehicle in vehicleModels)
      {
        // Division "F" uses the Lanromex code, and any other division uses the Lincoln code.
        var dealerCode = vehicle.DivisionCode == "F" ? dealer?.LanromexCode : dealer?.LincolnCode;
        // A vehicle whose division has no dealer code keeps a default DealerName and is dropped by
        // the filter at the end. A null dealer drops every vehicle.
        if (!dealerCode.IsNullOrEmpty())
        {
          vehicle.DealerID = dealer?.SalesDealer.DealerID ?? 0;
          vehicle.DealerCode = dealerCode;
          vehicle.Country = dealer?.IsCanada == true ? "CANADA" : "USA";
          vehicle.DealerName = dealer?.DealerName;
        }
      }

      return vehicleModels.Where(x => x.DealerName != default).ToArray();
    }

    public static DealerVehicle[] ConvertToPoshVehicles(this ValteFen.Compiler.Data.DealerVehicle[] vehicles)
    {
      // Year comes from the last pipe-separated segment of VehicleKey, so a key ending in |2024
      // gives 2024, and int.Parse throws if that segment isn't a number. DivisionCode is the first
      // character of Brand.
      return vehicles.Select(v => new DealerVehicle
      {
        HasEntity = v.HasEntity,
        IsIR = v.IsIR,
        IsOTD = v.IsOTD,
        VehicleKey = v.VehicleKey,
        VehicleName = v.VehicleName,
        Year = int.Parse(v.VehicleKey.Split("|").Last()),
        DivisionCode = v.Brand.First().ToString(),
        RegionCode = string.Empty,
        ModelLineId = string.Empty
      }).ToArray();
    }

    public static IEnumerable<Vehicle> ConvertToFatrVehicle(this IEnumerable<DealerVehicle> dealerVehicles)
    {
      // The iterator is lazy, so the year parsing runs only as the result is enumerated.
      foreach (var dealerVehicle in dealerVehicles)
      {
        yield return new Vehicle
        {
          Name = dealerVehicle.VehicleName,
          VehicleKey = dealerVehicle.VehicleKey,
          Year = int.Parse(dealerVehicle.VehicleKey.Split("|").Last())
        };
      }
    }
  }
}
