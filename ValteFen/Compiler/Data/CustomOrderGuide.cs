/*
 * Maps one custom order guide row for Entity Framework, with column names and length limits:
 * vehicle, country, category and subcategory codes, sort and HTML color. ConfigurationStore groups
 * these rows by country and vehicle.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics.CodeAnalysis;

namespace ValteFen.Compiler.Data
{
    public class CustomOrderGuide
    {
        [Required, Column("Vehicle"), StringLength(50)]
        public string VehicleName { get; set; }

        [Required, StringLength(10)]
        public string Country { get; set; }

        [Required, StringLength(100), Column("Col1Code")]
        public string CategoryCode { get; set; }

        [Required, StringLength(100), Column("Col2Code")]
        public string SubCategoryCode { [return: NotNull] get; set; }

        [StringLength(10)]
        public string Sort { get; set; }
        [Required, StringLength(10)]
        public string HTMLColor { get; set; }
    }
}
