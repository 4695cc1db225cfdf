/*
 * Maps a category's detail and summary sort keys from the ValteFen_Category_Sort table, keyed by
 * Category. Both keys default to "zz", whether EF builds the row through the parameterless
 * constructor or code builds it.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValteFen.Compiler.Data
{
    [Table("ValteFen_Category_Sort")]
    public class ValteFenCategorySort
    {
        public ValteFenCategorySort()
        {
        }

        /// <summary>
        /// The optional defaults match the property initializers, so either constructor yields "zz"
        /// for any sort key not supplied.
        /// </summary>
        public ValteFenCategorySort(string category, string detailSort = "zz", string summarySort = "zz")
        {
            Category = category;
            DetailSort = detailSort;
            SummarySort = summarySort;
        }

        [Key]
        [Required]
        [StringLength(50)]
        public string Category { get; set; }

        public string DetailSort { get; set; } = "zz";
        public string SummarySort { get; set; } = "zz";
    }
}
