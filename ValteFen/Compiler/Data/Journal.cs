/*
 * Records which named compile steps have finished and keeps the totals collected across those
 * steps. Completed is the shared state: EnsureRunOrder checks a service's declared ordering
 * against it, and MarkComplete adds a step's name to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Precision.Common;

namespace ValteFen.Compiler.Data
{
    public class Journal
    {
        /// <summary>
        /// Throws InvalidOperationException when the ordering a service declares conflicts with the
        /// steps already finished; a null list skips its check.
        /// </summary>
        public void EnsureRunOrder(IJournalAware service)
        {
            if (service.MustRunBefore != null)
            {
                // Any MustRunBefore name already in Completed means the service is running too
                // late. All such names are reported together.
                string[] jobNames = service.MustRunBefore.Where(name => this.Completed.Contains(name)).ToArray();
                if (jobNames.Any())
                {
                    throw new InvalidOperationException($"Update ValteFenCompiler.CompileValteFens so {service.GetType().Name} to runs BEFORE {jobNames.StringJoin(",")}.");
                }
            }

            if (service.MustRunAfter != null)
            {
                // With MustRunAfter {"A","B"} and Completed {"A"}, this throws naming only "B".
                string[] jobNames = service.MustRunAfter.Where(name => !this.Completed.Contains(name)).ToArray();
                if (jobNames.Any())
                {
                    throw new InvalidOperationException($"Update ValteFenCompiler.CompileValteFens so {service.GetType().Name} to runs AFTER {jobNames.StringJoin(",")}.");
                }
            }
        }
        
        /// <summary>
        /// Names compare case-sensitively, and adding a name twice leaves the set unchanged.
        /// </summary>
        public void MarkComplete(string name)
        {
            this.Completed.Add(name);
        }

        /// <summary>
        /// Clears only Completed, so the next compile starts with an empty run order; FamilyTotals
        /// and ValteFenTotalRecords are kept.
        /// </summary>
        public void ResetJournalRunOrder()
        {
            this.Completed.Clear();
        }

        public HashSet<string> Completed {get;} = new HashSet<string>();

        public List<ValteFen_FamilySegmentTotal> FamilyTotals {get;} = new List<ValteFen_FamilySegmentTotal>();

        public List<CustomTotalsValteFenRecord> ValteFenTotalRecords {get;} = new List<CustomTotalsValteFenRecord>();
    }
}
