/*
 * Pairs a vehicle name with a VIN file column name and a table column name.
 */
namespace Precision.Common.Data;

public class VinTemplate
{
    public string VehicleName { get; set; }
    public string VinFileColumnName { get; set; } = string.Empty;
    public string VinTableColumnName { get; set; } = string.Empty;
}
