/*
 * Holds one vehicle row as plain properties; the Required and StringLength annotations set the
 * presence and length rules, such as a non-empty Brand, that VehiclesStuff's derived codes depend
 * on.
 */
using System.ComponentModel.DataAnnotations;

namespace Precision.Common.Data;

/// <summary>
/// Error-level obsolete; use Vehicle.
/// </summary>
[Obsolete("CP-50: Use Vehicle Instead", true)]
public class vwCurrentVehicles
{
	[StringLength(100)]
	public string CatalogId { get; set; }

	[Required, StringLength(10)]
	public string ModelLineId { get; set; }

	[Required, StringLength(50)]
	public string Name { get; set; }

	[Required, StringLength(10)]
	public string Brand { get; set; }

	[StringLength(1)]
	public string VehicleType { get; set; }

	public int Year { get; set; }

	public bool IsOTD { get; set; }

	public bool HasEntity { get; set; }
	public bool IsIR { get; set; }
}
