/*
 * Per-vehicle pair of an old value and its new value, limited to 200 and 150 characters.
 */
using System.ComponentModel.DataAnnotations;

namespace Precision.Common.Data
{
    public class ValteFenReplacement_IYST
    {
        [StringLength(50)]
        public string Vehicle { get; set; }
        [StringLength(200)]
        public string OldValue { get; set; }
        [StringLength(150)]
        public string NewValue { get; set; }
    }
}
