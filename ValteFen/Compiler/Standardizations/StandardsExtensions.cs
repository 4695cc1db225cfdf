/*
 * Lets standardization steps chain on a record array by passing it to the factory's
 * StandardizeRecords for the standardizer type T.
 */
using ValteFen.Compiler.Data;

namespace ValteFen.Compiler.Standardizations;

public static class StandardsExtensions
{
    public static ValteFenRecord[] ApplyStandards<T>(this ValteFenRecord[] data, StandardizationFactory factory)
        where T : class, IStandardization
    {
        return factory.StandardizeRecords<T>(data);
    }
}
