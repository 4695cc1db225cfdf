/*
 * Holds a vehicle name, a ConcepId and a country as plain strings, with no table or key
 * attributes.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace Precision.Common.Data
{
    public class IRControlledOption
    {
        public string VehicleName { get; set; }
        public string ConcepId { get; set; }
        public string Country { get; set; }
    }
}
