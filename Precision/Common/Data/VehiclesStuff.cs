/*
 * Abstract vehicle type built on vwCurrentVehicles that computes dealer, brand, key and catalog
 * codes from the inherited columns plus the abstract DealerCode and Country, recomputing them on
 * each read.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

#nullable disable

namespace Precision.Common.Data;

/// <summary>
/// Error-level obsolete; it cannot be used.
/// </summary>
[Obsolete("CP-50: No longer in use", true)]
public abstract class VehiclesStuff : vwCurrentVehicles, IVehicle
{
	public abstract int DealerID { get; set; }

	[StringLength(50)]
	public abstract string DealerCode { get; set; }

	/// <summary>
	/// USA, CANADA
	/// </summary>
	[StringLength(50)]
	public abstract string Country { get; set; }

	public string VehicleKey { get; set; }

	public string BrandId
	{
		// Only the first Brand character, read through DealerSalesCode, picks between the two ids.
		get { return DealerSalesCode.StartsWith("F") ? "1005" : "1007"; }
	}

	public string DealerSalesCode
	{
		// Brand[0] is a char, so Brand must be non-empty; Brand "Xy" with DealerCode "12" gives
		// "X12".
		get { return Brand[0] + DealerCode; }
	}

	/// <summary>
	/// Unlike VehicleBase, this key starts with the short country rather than a placeholder.
	/// </summary>
	public string ConfigKey => $"{ShortCountry}-{Brand}-{ModelLineId}-{Year}";

	public string ModelAndYear => $"{ModelLineId}-{Year}";

	/// <summary>
	/// Country needs at least three characters: "CANADA" gives "CAN".
	/// </summary>
	public string ShortCountry => Country.Substring(0, 3);

	public string DivisionCode { get; set; }

	public string CatalogId_Country
	{
		get
		{
			if (Country == "USA") return CatalogId;

			// Only the first dash-separated segment is replaced: CatalogId "A-B-C" with Country
			// "CANADA" gives "WANAC-B-C"; any other non-USA country gets "WANAB".
			var parts = CatalogId.Split('-');
			parts[0] = Country == "CANADA" ? "WANAC" : "WANAB";
			return string.Join("-", parts);
		}
	}

	public abstract string WholesaleGasCode { get; set; }
	public abstract string WholesaleElecCode { get; set; }
	public string VehicleName { get { return Name; } }
}
