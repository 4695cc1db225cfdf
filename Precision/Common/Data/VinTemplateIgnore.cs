/*
 * Pairs a vehicle name with one VIN file column name.
 */
namespace Precision.Common.Data;

public class VinTemplateIgnore
{
    public string VehicleName { get; set; }
    public string VinFileColumnName { get; set; } = string.Empty;
}
