/*
 * Pairs a vehicle name and column name with ConcepCode and a nullable NewCode.
 */
namespace Precision.Common.Data;

public class VinTemplateCodeMapping
{
    public string VehicleName { get; set; } = string.Empty;
    public string ColumnName { get; set; } = string.Empty;
    public string ConcepCode { get; set; } = string.Empty;

    public string? NewCode { get; set; }
}
