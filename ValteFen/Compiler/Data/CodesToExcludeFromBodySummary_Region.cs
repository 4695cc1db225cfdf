/*
 * Builds the set of body codes to exclude for one region, from exclusion rows that either name
 * that region or name no region.
 */
using System.Collections.Generic;
using System.Linq;

namespace ValteFen.Compiler.Data
{
    public class CodesToExcludeFromBodySummary_Region
    {
        public HashSet<string> BodyCodes { get; set; } = new HashSet<string>();

        internal CodesToExcludeFromBodySummary_Region()
        {
        }

        public CodesToExcludeFromBodySummary_Region(CodesToExcludeFromBodySummary[] exclusions, string regionCode)
        {
            // A null RegionCode matches any region. With rows (null,"X") and ("EU","Y"), region
            // "EU" gives {X,Y} and "US" gives {X}; repeated body codes collapse into one entry.
            this.BodyCodes = exclusions.Where(x => (x.RegionCode ?? regionCode) == regionCode).Select(x => x.BodyCode).ToHashSet();
        }
    }

}
