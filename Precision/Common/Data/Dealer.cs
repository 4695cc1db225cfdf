/*
 * Dealer account row with login and password settings, enabled features and its dealer codes.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Precision;
using Precision.Common;

namespace Precision.Common.Data
{
    public class Dealer
    {
        /// <summary>
        /// Starting with an empty HashSet keeps DealerCode non-null before loading. The set uses
        /// DealerCode's own equality, so codes with identical code fields are stored once.
        /// </summary>
        public Dealer()
        {
            DealerCode = new HashSet<DealerCode>();
        }

        public int DealerID { get; set; }
        [Required]
        [StringLength(50)]
        public string DealerName { get; set; }
        [StringLength(50)]
        public string DealerCodes { get; set; }
        [Required]
        [StringLength(50)]
        public string UserName { get; set; }
        [StringLength(50)]
        public string Password { get; set; }
        /// <summary>
        /// New dealers default to using the global password and to being enabled.
        /// </summary>
        [Required]
        public bool UseGlobalPassword { get; set; } = true;
        public bool PasswordExpired { get; set; }
        [Required]
        public bool Enabled { get; set; } = true;
        [Column(TypeName = "datetime")]
        public DateTime? UpdatedOn { get; set; }

        public DealerFeatures EnabledFeatures { get; set; }

        [InverseProperty("Dealer")]
        public virtual ICollection<DealerCode> DealerCode { get; set; }
    }
}
