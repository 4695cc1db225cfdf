using ValteFen.Compiler.Data;

namespace ValteFen.Compiler.Standardizations
{
    /// <summary>
    /// A step that changes the records it is given and returns them.
    /// </summary>
    public interface IStandardization : IJournalAware
    {
        ValteFenRecord[] Standardize(ValteFenRecord[] data);
    }
}
