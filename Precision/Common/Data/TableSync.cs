/*
 * Database row whose ID, when unset, is computed on first read from a checksum of the table name,
 * dealer ID and vehicle name. Equality and hashing both use that ID.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Precision.Common.Data
{
    public class TableSync
    {
        private int id;

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.None)]
        [Column("ID")]
        public int ID
        {
            get
            {
                // Zero means unset. The computed value is cached, so later changes to the key
                // fields do not alter it. A checksum that comes out as zero is recomputed on every
                // read.
                if (id == 0 && !string.IsNullOrEmpty(TableName))
                {
                    id = CalculateSQLCheckSum();
                }

                return id;
            }
            set
            {
                id = value;
            }
        }

        [Required]
        [StringLength(50)]
        public string TableName { get; set; }

        [Column(TypeName = "datetime")]
        public DateTime LastUpdatedDate { get; set; }

        [Column("DealerID")]
        public int? DealerId { get; set; }

        [StringLength(50)]
        public string VehicleName { get; set; }

        public override bool Equals(object? obj)
        {
            return obj != null && GetHashCode() == obj.GetHashCode();
        }

        public override int GetHashCode()
        {
            return this.ID;
        }

        public override string ToString()
        {
            return $"{this.TableName} {this.DealerId} {this.VehicleName}";
        }

        private int CalculateSQLCheckSum()
        {
            // A null DealerId or VehicleName adds nothing to the key text.
            string key = $"{TableName}{DealerId}{this.VehicleName}";

            uint sum = 0;
            for (int i = 0; i < key.Length; i++)
            {
                // Rotates left four bits, then XORs in the character. For "AB": 0^65=65, then
                // 1040^66=1106.
                sum = (sum << 4 | sum >> 28) ^ key[i];
            }
            // High-bit sums become negative IDs.
            return (int)sum;
        }
    }
}
