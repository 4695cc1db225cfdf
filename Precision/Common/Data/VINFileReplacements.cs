/*
 * Entity that pairs an Initial value with a Replacement value for a named Vehicle, optionally
 * limited to a Field.
 */
using System.ComponentModel.DataAnnotations;

namespace Precision.Common.Data
{
    public class VINFileReplacements
    {
        public int Id { get; set; }
        [Required, StringLength(50)]
        public string Vehicle { get; set; }
        [Required, StringLength(10)]
        public string Initial { get; set; }
        [Required, StringLength(10)]
        public string Replacement { get; set; }
        /// <summary>
        /// Field is the only text column without Required, so it may be null.
        /// </summary>
        [StringLength(10)]
        public string Field { get; set; }
    }
}
