/*
 * Declares the order fields shared by order types: mostly strings plus an integer dealer id. Two
 * members carry Newtonsoft.Json key names, so their JSON keys differ from the property names.
 */
#region using

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;

#endregion

namespace Precision.Common.Data
{
    public interface IOrder
    {
        string Body { get; set; }

        /// <summary>
        /// Newtonsoft reads and writes this under cvosOrderReference, so renaming the property
        /// leaves the JSON key unchanged.
        /// </summary>
        [JsonProperty("cvosOrderReference")]
        string CvosOrderRefId { get; set; }

        string DealerCode { get; set; }

        int DealerID { get; set; }

        string Engine { get; set; }

        string MarketOffering { get; set; }

        string Options { get; set; }

        [JsonProperty("OrderNo")]
        string OrderNumber { get; set; }

        string Paint { get; set; }

        string Pep { get; set; }

        string Powertrain { get; set; }

        string Priority { get; set; }

        string Transmission { get; set; }

        string Trim { get; set; }

        string VehicleCatalogId { get; set; }

        string VehicleKey { get; set; }

        string VehicleName { get; set; }

        string Wheelbase { get; set; }
    }
}
