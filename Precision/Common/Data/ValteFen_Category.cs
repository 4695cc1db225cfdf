/*
 * Category name used as key with a byte GroupSort, so sort values range from 0 to 255.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace Precision.Common.Data
{
		[Table("ValteFen_Category")]
    public class ValteFen_Category
    {
        [Key]
        [Required]
        [StringLength(50)]
        public string Category { get; set; }
        [Required]
        public byte GroupSort { get; set; }
    }
}
