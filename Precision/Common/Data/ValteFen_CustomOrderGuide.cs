/*
 * Row of ValteFen_CustomOrderGuide giving a vehicle's category and subcategory codes, a sort value
 * and an HTML color.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace Precision.Common.Data
{
		[Table("ValteFen_CustomOrderGuide")]
    public class ValteFen_CustomOrderGuide
    {
        [Required]
        [StringLength(50)]
        public string Vehicle { get; set; }
        /// <summary>
        /// Stored in Col1Code, and SubCategoryCode in Col2Code, so renaming these properties leaves
        /// the database columns unchanged.
        /// </summary>
        [Required]
        [StringLength(100)]
        [Column("Col1Code")]
        public string CategoryCode { get; set; }
        [Required]
        [StringLength(100)]
        [Column("Col2Code")]
        public string SubCategoryCode { get; set; }
        /// <summary>
        /// Sort is held as text of up to 10 characters rather than as a number.
        /// </summary>
        [StringLength(10)]
        public string Sort { get; set; }
        [Required]
        [StringLength(10)]
        public string HTMLColor { get; set; }
    }
}
