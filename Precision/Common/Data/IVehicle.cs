namespace Precision.Common.Data
{
    /// <summary>
    /// A vehicle line of one model year.
    /// </summary>
    public interface IVehicle
    {
        string CatalogId { get; set; }
        string ConfigKey { get; }
        string ModelAndYear { get; }
        string ModelLineId { get; set; }
        string Name { get; set; }
        string VehicleType { get; set; }
        int Year { get; set; }
        string WholesaleGasCode { get; set; }
        string WholesaleElecCode { get; set; }
        string Brand { get; set; }
        string VehicleKey { get; set; }
        bool HasEntity { get; set; }
        bool IsIR { get; set; }
    }

    /// <summary>
    /// The keys of a dealer: its ID and its sales code without the division letter.
    /// </summary>
    public interface IDealerKey
    {
        int DealerID { get; }
        string DealerCode { get; }
    }

    /// <summary>
    /// A vehicle line as one dealer carries it.
    /// </summary>
    public interface IDealerVehicle : IVehicle, IDealerKey
    {
        string DealerName { get; }
        string DealerSalesCode { get; }
        string CatalogId_Country { get; }
        DateTime? IRStartDate { get; }
    }
}
