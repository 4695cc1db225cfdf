/*
 * DealerVehicle holds one dealer's vehicle row and implements IVehicle only in part. Reading Name
 * returns VehicleName, and reading Year parses the last "|" segment of VehicleKey. Every other
 * IVehicle member, and both setters, throws NotSupportedException. VehicleSpecialtyConfig combines
 * a vehicle name with an optional specialty name.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using Precision.Common;
using Precision.Common.Data;

namespace ValteFen.Compiler.Data
{
    public class DealerVehicle : IVehicle
    {
        public int DealerID { get; set; }
        public string DealerCode { get; set; }
        public string DealerName { get; set; }
        public string Country { get; set; }
        public string RegionCode { get; set; }
        /// <summary>
        /// The database column is Name, but the property is exposed as VehicleName.
        /// </summary>
        [Column("Name")]
        public string VehicleName { get; set; }
        public string VehicleKey { get; set; }
        public bool HasEntity { get; set; }
        public bool IsOTD { get; set; }
        public bool IsIR { get; set; }
        public VehicleSpecialtyConfig[] SpecialtyConfigs { get; set; }
        public string Brand { get; set; }
        /// <summary>
        /// Explicit implementations are reachable only through an IVehicle reference, so the
        /// throwing members stay off the class's own surface.
        /// </summary>
        string IVehicle.CatalogId { get => throw new System.NotSupportedException(); set => throw new System.NotSupportedException(); }
        string IVehicle.ConfigKey => throw new System.NotSupportedException();
        string IVehicle.ModelAndYear => throw new System.NotSupportedException();
        string IVehicle.ModelLineId { get => throw new System.NotSupportedException(); set => throw new System.NotSupportedException(); }
        string IVehicle.Name { get => VehicleName; set => throw new System.NotSupportedException(); }
        string IVehicle.VehicleType { get => throw new System.NotSupportedException(); set => throw new System.NotSupportedException(); }
        /// <summary>
        /// Example: VehicleKey "X|2024" gives 2024. A key without "|" parses as a whole. A
        /// non-numeric last segment throws FormatException, and a null VehicleKey throws on Split.
        /// </summary>
        int IVehicle.Year { get => int.Parse(VehicleKey.Split("|").Last()); set => throw new System.NotSupportedException(); }
        string IVehicle.WholesaleGasCode { get => throw new System.NotSupportedException(); set => throw new System.NotSupportedException(); }
        string IVehicle.WholesaleElecCode { get => throw new System.NotSupportedException(); set => throw new System.NotSupportedException(); }
    }

    public class VehicleSpecialtyConfig
    {
        public string VehicleName { get; set; }
        public string SpecialtyName { get; set; }
        public string Category { get; set; }
        /// <summary>
        /// Example: VehicleName "Truck" with SpecialtyName "Cab" gives "Truck|Cab". A blank or null
        /// specialty returns VehicleName unchanged.
        /// </summary>
        public string SpecialtyVehicleName
        {
            get
            {
                if (SpecialtyName.IsNotNullOrWhiteSpace())
                {
                    return $"{VehicleName}|{SpecialtyName}";
                }
                return VehicleName;
            }
        }

        public string CategoryCodes { get; set; }
    }
}
