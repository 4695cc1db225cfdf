/*
 * Holds a set of swappable steps for combining records: splitting into chunks, a totals grouping
 * key, a join key, a record grouping key, and a per-record rewrite given its group. The defaults
 * make every step neutral: one chunk holding all input, an empty key for every record so all share
 * one group, and records passed back unchanged. The nested builder changes one instance in place
 * and returns itself for chaining. Aggregate runs through the built instance.
 */
using ValteFen.Compiler.Data;

namespace ValteFen.Compiler
{
    internal class CombineActions
    {
        private Func<ValteFenRecord[], IEnumerable<ValteFenRecord[]>> fnChunkValteFens;
        private Func<ValteFenRecord, string> fnTotalsGroupBy;
        private Func<ValteFenRecord, string> fnJoinTotalsOn;
        private Func<ValteFenRecord, string> fnGroupRecordsBy;
        private Func<ValteFenRecord, ValteFenRecord[], ValteFenRecord> fnAlterValteFen;
        /// <summary>
        /// Stored as given by With and not enumerated there, so a deferred query reruns on each
        /// read of Records.
        /// </summary>
        private IEnumerable<ValteFenRecord> recordsQuery;

        /// <summary>
        /// Builds a new array on every read, so a deferred source is evaluated again each time.
        /// With must have set the source first, since it starts out null.
        /// </summary>
        public ValteFenRecord[] Records => recordsQuery.ToArray();

        public CombineActions()
        {
            // With five input records this yields one chunk of all five.
            fnChunkValteFens = (r) => new ValteFenRecord[][] { r };
            fnTotalsGroupBy = (r) => string.Empty;
            fnJoinTotalsOn = (r) => string.Empty;
            fnGroupRecordsBy = (r) => string.Empty;
            fnAlterValteFen = (r, g) => r;
        }

        public IEnumerable<ValteFenRecord[]> ChunkValteFens(ValteFenRecord[] data)
        => fnChunkValteFens(data);

        /// <summary>
        /// Null keys become empty and keys are lowercased with the current culture, so "A" and "a"
        /// land in the same group. The same rule applies to JoinTotals and GroupValteFensBy, so
        /// totals keys and join keys match on the same terms.
        /// </summary>
        public string GroupTotalsBy(ValteFenRecord ft)
        => (fnTotalsGroupBy(ft) ?? string.Empty).ToLower();

        public string JoinTotals(ValteFenRecord ft)
        => (fnJoinTotalsOn(ft) ?? string.Empty).ToLower();

        /// <summary>
        /// Normalized like GroupTotalsBy, so keys "Abc" and null land in the groups "abc" and "".
        /// </summary>
        public string GroupValteFensBy(ValteFenRecord ft)
        => (fnGroupRecordsBy(ft) ?? string.Empty).ToLower();

        public ValteFenRecord AlterValteFen(ValteFenRecord ft, ValteFenRecord[] group)
        => fnAlterValteFen(ft, group);

        public class ActionsBuilder
        {
            private readonly CombineActions actions;
            public ActionsBuilder()
            {
                actions = new CombineActions();
            }
            /// <summary>
            /// Returns the same instance rather than a copy, so setters called after Build still
            /// change it.
            /// </summary>
            public CombineActions Build()
            => actions;
            public ValteFenRecord[] Aggregate()
            => Build().Aggregate();
            public ActionsBuilder With(IEnumerable<ValteFenRecord> valteFens)
            {
                actions.recordsQuery = valteFens;
                return this;
            }
            public ActionsBuilder SetChunkValteFensFunction(Func<ValteFenRecord[], IEnumerable<ValteFenRecord[]>> function)
            {
                actions.fnChunkValteFens = function;
                return this;
            }
            public ActionsBuilder SetTotalsGroupByFunction(Func<ValteFenRecord, string> function)
            {
                actions.fnTotalsGroupBy = function;
                return this;
            }
            public ActionsBuilder SetJoinTotalsOnFunction(Func<ValteFenRecord, string> function)
            {
                actions.fnJoinTotalsOn = function; 
                return this;
            }
            public ActionsBuilder SetGroupRecordsByFunction(Func<ValteFenRecord, string> function)
            {
                actions.fnGroupRecordsBy = function;
                return this;
            }
            public ActionsBuilder SetAlterValteFenFunction(Func<ValteFenRecord, ValteFenRecord[], ValteFenRecord> function)
            {
                actions.fnAlterValteFen = function;
                return this;
            }
        }
    }
}
