/*
 * Loads a dealer's VIN zip file into the vwPosh_Vin_Detail table. Initialize fills VehicleNames
 * and, when no configuration is loaded yet, the compiler's configurations. ExtractVinFile relies
 * on both: it uses VehicleNames to skip zip entries for unknown vehicles and the configuration
 * keyed by an empty string for feature mapping. The extracted entries become detail records
 * stamped with the dealer ID. These records replace the dealer's stored rows for the same
 * vehicles.
 */
using EFCore.BulkExtensions;

using Microsoft.EntityFrameworkCore;

using Newtonsoft.Json;

using Posh.Data;

using Precision;
using Precision.Common;
using System.IO;
using Precision.Common.Data;
using Precision.Fatr.Shared;
using Precision.Vin.Compiler;

using Serilog;

namespace Posh.Pi
{
  public class SalesVinCompiler
  {
    private VinDetailCompiler vinCompiler;

    /// <summary>
    /// Stays empty until Initialize runs. While it is empty, VehicleDoesntExist returns true for
    /// every entry, so nothing is extracted.
    /// </summary>
    public string[] VehicleNames = Array.Empty<string>();

    public SalesVinCompiler(VinDetailCompiler vinDetailCompiler)
    {
      vinCompiler = vinDetailCompiler;
    }

    public async Task ExtractVinFile(string filePath, SalesDealerCode dealer)
    {
      Log.Information("Extracting VIN File {FilePath}", filePath);
      var allVDPFeatures = vinCompiler.ConfigCollection[string.Empty].FeatureToPropertyMapping;
      using var vinZipEntryBuilder = VinZipEntry_Builder.Create(filePath, Log.Logger, allVDPFeatures)
                      .SetDestinationDirectory(Path.GetDirectoryName(filePath))
                      .OpenZipForReading()
                      .ExcludeEntries(x => VehicleDoesntExist(x.Vehicle, x.Year))
                      .ExtractData(out var vinZipEntries);

      var vinDetailRecords =
        vinCompiler.CreateVinDetails(vinZipEntries)
        .ForEach(x => x.DealerID = dealer.DealerID);

      using var db = new DemoDb(false);
      // The delete and the insert commit together, so a failed insert keeps the stored rows.
      await using var transaction = await db.Database.BeginTransactionAsync();

      var vwNames = vinDetailRecords.Select(x => x.Vehicle)
        .Distinct()
        .ToArray();

      // Placeholders are numbered from 1 because {0} is the dealer ID. For the names A and B this
      // yields {1},{2}, which line up with the argument array built below.
      var vwPlaceholders = vwNames.Select((x, i) => "{" + (i + 1) + "}")
        .StringJoin(",");

      var sql = $"DELETE FROM vwPosh_Vin_Detail WHERE DealerID = {{0}} AND Vehicle IN ({vwPlaceholders});";

      db.Database.ExecuteSqlRaw(sql, new object[] { dealer.DealerID }.Concat(vwNames).ToArray());

      // The JSON round trip produces fresh record instances for the bulk insert.
      var vinDetailRecordsWithID =
        JsonConvert.DeserializeObject<VINDetailRecord[]>(
          JsonConvert.SerializeObject(vinDetailRecords.Distinct().ToArray()));

      await db.BulkInsertAsync(vinDetailRecordsWithID);
      await transaction.CommitAsync();
    }

    public async Task Initialize(RemoteDb remoteDb)
    {
      VehicleNames = remoteDb.GetVehicles().Select(x => x.VehicleName).ToArray();

      if (vinCompiler.ConfigCollection == default)
      {
        await vinCompiler.LoadVinConfigurations(VehicleNames, remoteDb);
      }
    }

    private bool VehicleDoesntExist(string vehicleName, int modelYear)
    {
      try
      {
        // Compares the standardized name without regard to case. Any exception, for example one
        // from Standardize, counts as a missing vehicle, so the entry is skipped.
        return VehicleNames.None(x =>
          x.Equals(
            VehicleNameFormatter.Standardize(vehicleName), StringComparison.OrdinalIgnoreCase));
      }
      catch (Exception)
      {
        return true;
      }
    }
  }
}
