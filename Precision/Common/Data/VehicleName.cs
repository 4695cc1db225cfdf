/*
 * Maps Vehicle_Name rows. Each links a report vehicle name, which is the key, to a standard name
 * and a client name, all at most 150 characters.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Precision.Common.Data
{
    [Table("Vehicle_Name")]
    public class VehicleName
    {
        [Key]
        [StringLength(150)]
        public string ReportVehicleName { get; set; }
        [StringLength(150)]
        public string StandardVehicleName { get; set;}
        [StringLength(150)]
        public string ClientVehicleName { get; set; }
    }
}
