using ValteFen.Compiler.Data;

namespace ValteFen.Compiler.Fabrication
{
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
