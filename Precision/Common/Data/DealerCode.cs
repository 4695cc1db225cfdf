/*
 * Maps a Dealer_Code row and derives its sales code, division, brand and market values from the
 * code fields.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Precision.Common.Data
{
    public class DealerCode : IDealerKey
    {
        [Column("DealerID")]
        public int DealerId { get; set; }
        [Column("DealerCode")]
        [StringLength(10)]
        public string Code { get; set; }
        [Required]
        [StringLength(1)]
        public string DivisionCode { get; set; }
        [Required]
        [StringLength(10)]
        public string Country { get; set; }
        [Required]
        [StringLength(3)]
        public string RegionCode { get; set; }
        [Required]
        [StringLength(1)]
        public string ZoneCode { get; set; }

        [ForeignKey("DealerId")]
        [InverseProperty("DealerCode")]
        public virtual Dealer Dealer { get; set; }
        
        /// <summary>
        /// The five code fields are concatenated, so "AB"+"C" and "A"+"BC" hash alike. Equality
        /// still compares each field on its own.
        /// </summary>
        public override int GetHashCode()
        {
            return $"{Code}{DivisionCode}{Country}{RegionCode}{ZoneCode}".GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // Equality compares the fields the hash is built from, so DealerId is ignored here too.
            return obj is DealerCode other && Code == other.Code && DivisionCode == other.DivisionCode
                && Country == other.Country && RegionCode == other.RegionCode && ZoneCode == other.ZoneCode;
        }

        /// <summary>
        /// Division letter first, then the code, e.g. DivisionCode "L" and Code "1234" give
        /// "L1234".
        /// </summary>
        public string SalesCode
        {
            get { return DivisionCode + Code; }
        }

        public string Division
        {
            // Only "L" maps to LINCOLN; every other value, including null, gives LANROMEX.
            get { return DivisionCode == "L" ? "LINCOLN" : "LANROMEX"; }
        }

        /// <summary>
        /// Goes through GetBrandExtension, so a null DivisionCode throws.
        /// </summary>
        public string Brand => this.GetBrandId();

        public string Market
        {
            get
            {
                // A switch on a null Country falls to default, so any country outside the three
                // named ones, or a missing one, gets "244".
                switch (Country)
                {
                    case "CANADA":
                        return "132";
                    case "MEXICO":
                        return "475";
                    case "CHINA":
                        return "655";
                    default:
                        return "244";
                }
            }
        }

        public string MarketShort
        {
            get
            {
                // Uses the same three countries as Market. Anything else, null included, gives
                // "USA".
                switch (Country)
                {
                    case "CANADA":
                        return "CAN";
                    case "MEXICO":
                        return "MEX";
                    case "CHINA":
                        return "CHI";
                    default:
                        return "USA";
                }
            }
        }

        /// <summary>
        /// These explicit members show DealerId and Code under the interface names only when the
        /// object is used as IDealerKey.
        /// </summary>
        int IDealerKey.DealerID => DealerId;
        string IDealerKey.DealerCode => Code;
    }
}
