/*
 * Runs one standardization step of type T over an array of records, with T resolved from the
 * scoped service provider. The Journal is resolved once from the same provider. It is given the
 * processor before the step runs and records the type's name only after Standardize returns, so a
 * step that throws is not marked complete.
 */
using ValteFen.Compiler.Data;

using Microsoft.Extensions.DependencyInjection;

namespace ValteFen.Compiler.Standardizations;

public class StandardizationFactory
{
    private readonly IServiceProvider _scopedServiceProvider;
    private readonly Journal _journal;

    public StandardizationFactory(IServiceProvider scopedServiceProvider)
    {
        _scopedServiceProvider = scopedServiceProvider;
        _journal = _scopedServiceProvider.GetRequiredService<Journal>();
    }

    public ValteFenRecord[] StandardizeRecords<T>(ValteFenRecord[] records)
        where T : class, IStandardization
    {
        T processor = _scopedServiceProvider.GetRequiredService<T>();

        _journal.EnsureRunOrder(processor);

        var result = processor.Standardize(records);

        _journal.MarkComplete(typeof(T).Name);

        return result;
    }
}
