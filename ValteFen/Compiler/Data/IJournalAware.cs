namespace ValteFen.Compiler.Data
{
    /// <summary>
    /// A compile step whose place in the run order the Journal checks: the names of the steps
    /// that must not have run yet, and of those that must have run already.
    /// </summary>
    public interface IJournalAware
    {
        string[] MustRunBefore { get; }

        string[] MustRunAfter { get; }
    }
}

namespace ValteFen.Compiler.Standardizations
{
    using ValteFen.Compiler.Data;

    /// <summary>
    /// A step that changes the records it is given and returns them.
    /// </summary>
    public interface IStandardization : IJournalAware
    {
        ValteFenRecord[] Standardize(ValteFenRecord[] data);
    }
}

namespace ValteFen.Compiler.Fabrication
{
    using ValteFen.Compiler.Data;

    /// <summary>
    /// A step that builds new records from the records it is given.
    /// </summary>
    public interface IFabricator : IJournalAware
    {
        ValteFenRecord[] CreateRecords(ValteFenRecord[] records);
    }

    /// <summary>
    /// A fabricator of the summary (third) rows of a category.
    /// </summary>
    public interface ISummaryFabricator : IFabricator
    {
    }
}
