/*
 * Shared shape of configuration requests: dealer identity, vehicle catalog ID, cached info list,
 * event and region code.
 */
namespace Precision.Common.HttpClients.Wbdo
{

    public interface IConfigRequest
    {
        int DealerID { get; set; }
        string DealerCode { get; set; }
        string VehicleCatalogId { get; set; }
        CacheInfo[] CacheInfoList { get; set; }
        string Event { get; set; }
        string RegionCode { get; set; }
    }
}
