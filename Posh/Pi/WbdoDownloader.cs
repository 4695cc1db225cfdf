/*
 * Downloads ValteFen and VIN report zip files for a dealer through the injected client, and
 * extracts ValteFen entries. DownloadValteFenZipFile also refreshes currentVehicles from DemoDb
 * with that dealer's vehicles, converted to Fatr vehicles. Both downloads build the sales code by
 * prefixing the division code. Each writes the response body to the given path only on a success
 * status. Each turns a "Dear User" API error into a logout followed by a retry exception.
 */
using Posh.Data;
using Posh.Pi.Models;

using Precision.Common;
using System.IO;
using Precision.Common.Data;
using Precision.Common.HttpClients;
using Precision.Fatr.Shared;

namespace Posh.Pi
{
  internal class WbdoDownloader
  {
    /// <summary>
    /// Replaced on each ValteFen download with the vehicles for that call's dealer code.
    /// </summary>
    private Vehicle[] currentVehicles;
    private readonly IWbdoHttpClient wbdo;
    /// <summary>
    /// One context is created per downloader and reused by every ValteFen download.
    /// </summary>
    private readonly DemoDb demoDb;

    public WbdoDownloader(IWbdoHttpClient wbdo)
    {
      this.wbdo = wbdo;
      demoDb = new DemoDb(false);
    }

    public async Task DownloadValteFenZipFile(string dealerCode, string filePath, Impersonation impersonate)
    {
      try
      {
        // ExtractValteFenZipFile reads currentVehicles, so this download must run first for the
        // same dealer.
        currentVehicles = demoDb.DealerVehicles
          .Where(x => x.DealerCode == dealerCode)
          .ToArray()
          .ConvertToFatrVehicle()
          .ToArray();

        // Division code plus dealer code, so F and 12345 give F12345. The result is used in the
        // path and in the encoded dealerId query value.
        var code = impersonate.DivisionCode + dealerCode;
        using var requestResponse = await wbdo.GetResponseAsync(
          $"api/dashboard/v1/sales-code/{code}/get-reports.do?reportUrl=https%3A%2F%2Fapi.int.mss.lanromex.com%2Fog-services%2Fapi%2Freports%2Fconsolidatedreports%2Fallvehicleline%3FdealerId%3D{code}",
          impersonate.DealerID, impersonate.DealerCode);

        // A null or failed response writes nothing and raises no error, so no file is created or
        // overwritten at filePath.
        if (requestResponse?.IsSuccessStatusCode == true)
        {
          using var responseStream = await requestResponse.Content.ReadAsStreamAsync();

          using var file = File.Create(filePath);

          await responseStream.CopyToAsync(file);
        }
      }
      catch (LanromexAPIException ex) when (ex.Message.Contains("Dear User", StringComparison.OrdinalIgnoreCase))
      {
        // Logs out the impersonated session and waits one second, then throws a retry exception
        // that wraps the original one.
        wbdo.Logout(impersonate.DealerID, "www.ordermanagement.dealerconnection.com");
        await Task.Delay(1000);
        throw new LanromexAPIRetryException(null, "Dumb Dear User Error", ex);
      }
    }

    /// <summary>
    /// currentVehicles limits which entries are extracted, and it is null until a ValteFen download
    /// has run.
    /// </summary>
    public void ExtractValteFenZipFile(string filePath)
    {
      using var valteFenEntryBuilder = ValteFenZipEntry_Builder.Create(filePath);

      var entries = valteFenEntryBuilder
      .ReadEntries()
      .SetIterations(currentVehicles)
      .SetDestinationDirectory(AppSettings.DealerFilesDirectory)
      .ExtractValidEntriesToTempDirectory().GetAllEntries().ToArray();
    }

    public async Task DownloadVinZipFile(string dealerCode, string filePath, Impersonation impersonate)
    {
      try
      {
        var code = impersonate.DivisionCode + dealerCode;
        using var requestResponse = await wbdo.GetResponseAsync(
          $"api/dashboard/v1/sales-code/{code}/get-reports.do?reportUrl=https%3A%2F%2Fapi.int.mss.lanromex.com%2Fog-services%2Fapi%2Freports%2Fvindetailsreport%2Fallvehicleline%3FdealerId%3D{code}",
          impersonate.DealerID, impersonate.DealerCode);

        // Same handling as the ValteFen download: only a success status writes the file.
        if (requestResponse?.IsSuccessStatusCode == true)
        {
          using var responseStream = await requestResponse.Content.ReadAsStreamAsync();

          using var file = File.Create(filePath);

          await responseStream.CopyToAsync(file);
        }
      }
      catch (LanromexAPIException ex) when (ex.Message.Contains("Dear User", StringComparison.OrdinalIgnoreCase))
      {
        wbdo.Logout(impersonate.DealerID, "www.ordermanagement.dealerconnection.com");
        await Task.Delay(1000);
        throw new LanromexAPIRetryException(null, "Dumb Dear User Error", ex);
      }
    }
  }
}
