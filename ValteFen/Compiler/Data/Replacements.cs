/*
 * Defines the entity shapes for the replacement data: category renames, per-vehicle value
 * replacements, and options to delete per vehicle.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ValteFen.Compiler.Data
{
    [Table("ValteFen_Replacement_Category")]
    public class Replacement_Category
    {
        /// <summary>
        /// OldCategoryName is the required key, so each old name maps to at most one new name.
        /// </summary>
        [Key,Required,StringLength(50)]
        public string OldCategoryName { get; set; }

        [StringLength(50)]
        public string NewCategoryName { get; set; }
    }

    public class Replacement_IYST
    {
        [StringLength(50)]
        public string Vehicle { get; set; }

        [StringLength(200)]
        public string OldValue { get; set; }

        [StringLength(150)]
        public string NewValue { get; set; }

        public string ConcepCode { get; set; }

        public DateTime LastSeenInValteFens { get; set; }

        /// <summary>
        /// Returns the base reference hash, so two instances holding equal values still hash
        /// differently.
        /// </summary>
        public override int GetHashCode()
            => base.GetHashCode();
    }

    [Table("ValteFen_Replacement_OptionsToDelete")]
    public class Replacement_OptionsToDelete
    {
        [Key]
        public int Id { get; set; }

        [StringLength(50)]
        public string Vehicle { get; set; }

        /// <summary>
        /// Maps to the OptionToDelete column, not to a column named after the property.
        /// </summary>
        [StringLength(200), Column("OptionToDelete")]
        public string SubCategoryDescription { get; set; }

        [StringLength(50)]
        public string DeleteForPepOrBC { get; set; }
    }
}
