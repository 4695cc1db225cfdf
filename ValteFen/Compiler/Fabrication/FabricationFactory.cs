/*
 * Runs fabricators resolved from a scoped service provider and merges their output into the record
 * set. CreateRecords resolves the type, has the Journal check run order, runs it, and then marks
 * the type name complete. The extension methods call CreateRecords and union its rows onto the
 * input. One overload first checks a predicate.
 */
using ValteFen.Compiler.Data;
using Microsoft.Extensions.DependencyInjection;

namespace ValteFen.Compiler.Fabrication;

public class FabricationFactory
{
    private readonly IServiceProvider _scopedServiceProvider;
    private readonly Journal _journal;

    public FabricationFactory(IServiceProvider scopedServiceProvider)
    {
        _scopedServiceProvider = scopedServiceProvider;
        // The Journal is resolved once, and this factory's calls share it.
        _journal = _scopedServiceProvider.GetRequiredService<Journal>();
    }

    public ValteFenRecord[] CreateRecords<T>(ValteFenRecord[] records)
        where T : class, IFabricator
    {
        var fabricator = _scopedServiceProvider.GetRequiredService<T>();
        _journal.EnsureRunOrder(fabricator);
        var results = fabricator.CreateRecords(records);
        // This is reached only if CreateRecords does not throw. It uses the requested type's name,
        // not the runtime type's.
        _journal.MarkComplete(typeof(T).Name);
        return results;
    }

}

public static class FabricationFactoryExtensions
{
    public static ValteFenRecord[] AppendFabricatedRecords<T>(this ValteFenRecord[] records, FabricationFactory factory, Func<bool> predicate)
        where T : class, IFabricator
    {
        // When the predicate is false, nothing is resolved or run and the same array is returned.
        if (!predicate())
        {
            return records;
        }

        var fabricatedRecords = factory.CreateRecords<T>(records);
        // Union drops duplicates, so a fabricated record equal to an existing one is not added
        // twice.
        return records.Union(fabricatedRecords).ToArray();
    }

    public static ValteFenRecord[] AppendFabricatedRecords<T>(this ValteFenRecord[] records, FabricationFactory factory)
        where T : class, IFabricator
    {
        // The fabricator gets a fresh array, so replacing its slots does not touch the caller's
        // array.
        var recordsCopy = records.ToArray();
        var fabricatedRecords = factory.CreateRecords<T>(recordsCopy);
        return recordsCopy.Union(fabricatedRecords).ToArray();
    }
}
