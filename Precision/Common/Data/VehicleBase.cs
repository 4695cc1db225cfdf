/*
 * Holds the column set shared by Vehicle and vwDealerVehicles, keyed by CatalogId. It builds two
 * strings from Brand, ModelLineId and Year. Both availability flags start true on a new instance.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Precision.Common.Data
{
    public abstract class VehicleBase
    {

        /// <summary>
        /// A literal prefix placed at the start of every ConfigKey; this class never replaces it.
        /// </summary>
        private readonly string MarketShortKey = "«MarketShort»";

        [StringLength(50)]
        public string VehicleKey { get; set; }

        [StringLength(100), Key] public string CatalogId { get; set; }

        [Required, StringLength(10)] public string ModelLineId { get; set; }

        [Required, StringLength(50)] public string Name { get; set; }

        public string VehicleName { get { return Name; } }

        [Required, StringLength(10)] public string Brand { get; set; }

        [StringLength(1)] public string VehicleType { get; set; }

        public int Year { get; set; }

        public bool Orderable { get; set; }

        /// <summary>
        /// Brand "B", ModelLineId "M1" and Year 5 give "«MarketShort»-B-M1-5".
        /// </summary>
        public string ConfigKey => $"{MarketShortKey}-{Brand}-{ModelLineId}-{Year}";

        public string ModelAndYear => $"{ModelLineId}-{Year}";

        public bool IsOTD { get; set; }

        public bool HasEntity { get; set; }

        public bool IsIR { get; set; }

        public string WholesaleGasCode { get; set; }

        public string WholesaleElecCode { get; set; }

        public bool AvailableInUS { get; set; } = true;

        public bool AvailableInCanada { get; set; } = true;


    }
}
