/*
 * BodyCode alone is the key, so each body code can appear only once whatever its RegionCode.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Precision.Common.Data
{
		[Table("ValteFen_CodesToExcludeFromBodySummary")]
    public class ValteFen_CodesToExcludeFromBodySummary
    {
        [Key]
        public string BodyCode { get; set; }
        public string RegionCode { get; set; }
        public string Description { get; set; }
    }
}
