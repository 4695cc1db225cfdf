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
