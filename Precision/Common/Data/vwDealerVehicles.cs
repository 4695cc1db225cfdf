/*
 * Combines VehicleBase's vehicle columns with the dealer's identity, country and region. From
 * these it builds a sales code and a catalog ID for the dealer's country.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Precision.Common.Data;

public class vwDealerVehicles : VehicleBase, IDealerVehicle
{
	public string DealerName { get; set; }

	public int DealerID { get; set; }

	[StringLength(50)]
	public string DealerCode { get; set; }

	/// <summary>
	/// USA, CANADA
	/// </summary>
	[StringLength(50)]
	public string Country { get; set; }

	public string RegionCode { get; set; }


	public DateTime? IRStartDate { get; set; }

	public string BrandId
	{
		// Checks the first letter of Brand, because DealerSalesCode starts with that letter.
		get { return DealerSalesCode.StartsWith("F") ? "1005" : "1007"; }
	}

	public string DealerSalesCode
	{
		// Brand must not be empty; Brand "Fx" with DealerCode "123" gives "F123".
		get { return Brand[0] + DealerCode; }
	}

	/// <summary>
	/// Country needs at least three characters; "CANADA" gives "CAN".
	/// </summary>
	public string ShortCountry => Country.Substring(0, 3);

	public string DivisionCode { get; set; }

	public string CatalogId_Country
	{
		get
		{
			if (Country == "USA") return CatalogId;

			var parts = CatalogId.Split('-');
			// Only the first hyphen-separated segment changes: "A-B-C" with Country "CANADA" gives
			// "WANAC-B-C", and any other country that is not USA gets "WANAB".
			parts[0] = Country == "CANADA" ? "WANAC" : "WANAB";
			return string.Join("-", parts);
		}
	}
}
