/*
 * Lists an option to delete for a vehicle, identified by an integer key, with a field that limits
 * it to a pep or body code.
 */
using System.ComponentModel.DataAnnotations;

namespace Precision.Common.Data
{
    public class ValteFenReplacement_OptionsToDelete
    {
        [Key]
        public int Id { get; set; }
        [StringLength(50)]
        public string Vehicle { get; set; }
        [StringLength(200)]
        public string OptionToDelete { get; set; }
        [StringLength(50)]
        public string DeleteForPepOrBC { get; set; }
    }
}
