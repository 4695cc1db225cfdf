namespace ValteFen.Compiler.Constants
{
    public static class Enums
    {
        public enum TimePeriod { Previous, Current, Combined }
    }

    /// <summary>
    /// The periods a combined row was built from.
    /// </summary>
    public enum CombinedUsingPeriods : byte { Previous = 1, Current = 2, Both = 3 }
}
