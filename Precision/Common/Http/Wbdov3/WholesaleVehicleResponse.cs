/*
 * Data shape that Newtonsoft.Json fills from a wholesale vehicle entry: its ptvl, model year,
 * name, RegAllocVlCode, catalog id and the listed vehicle entity codes. Each is bound by an
 * explicit JSON key.
 */
using System.Diagnostics.CodeAnalysis;

namespace Precision.Common.Http.Wbdov3;

[ExcludeFromCodeCoverage]
public class WholesaleVehicleResponse
{
    [Newtonsoft.Json.JsonProperty("ptvl")]
    public string Ptvl { get; set; }

    [Newtonsoft.Json.JsonProperty("modelYear")]
    public int ModelYear { get; set; }

    [Newtonsoft.Json.JsonProperty("name")]
    public string Name { get; set; }

    [Newtonsoft.Json.JsonProperty("regAllocVlCode")]
    public string RegAllocVlCode { get; set; }

    [Newtonsoft.Json.JsonProperty("catalogId")]
    public string CatalogId { get; set; }

    [Newtonsoft.Json.JsonProperty("vehicleEntities")]
    public string[] VehicleEntities { get; set; }
}
