/*
 * Maps an old category name, which is the required key, to an optional new name.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace Precision.Common.Data
{
		[Table("ValteFen_Replacement_Category")]
    public class ValteFenReplacement_Category
    {
        [Key]
        [Required]
        [StringLength(50)]
        public string OldCategoryName { get; set; }
        [StringLength(50)]
        public string NewCategoryName { get; set; }
    }
}
