/*
 * Maps rows of the Vehicle table, keyed by CatalogId, with model, brand, year and availability
 * flags. VehicleKey is stored data that only SetVehicleKey fills, while ModelAndYear is rebuilt on
 * every read.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Precision.Common.Data;

[Table("Vehicle")]
public class RawVehicle
{
    [StringLength(100), Key] public string CatalogId { get; set; }

    [Required, StringLength(10)] public string ModelLineId { get; set; }

    [Required, StringLength(50)] public string Name { get; set; }

    [Required, StringLength(10)] public string Brand { get; set; }

    [StringLength(1)] public string VehicleType { get; set; }

    public int Year { get; set; }

    public bool Orderable { get; set; }

    public bool IsNew { get; set; }

    public string ModelAndYear => $"{ModelLineId}-{Year}";

    public bool HasEntity { get; set; }

    public bool IsIR { get; set; }

    /// <summary>
    /// Marked obsolete as an error, so any code that reads or writes it fails to compile.
    /// </summary>
    [NotMapped]
    [Obsolete("Use Vehicle_OTD Instead", true)]
    public string WholesaleGasCode { get; set; }

	[Obsolete("Use Vehicle_OTD Instead", true)]
	public string WholesaleElecCode { get; set; }

	public string VehicleKey { get; set; }

	public DateTime? IrStartDateUS { get; set; }

	public DateTime? IrStartDateCAN { get; set; }

	/// <summary>
	/// Call after Name and Year are set, because a later change to either leaves VehicleKey stale
	/// until it runs again; Name "X" and Year 3 give "X|3".
	/// </summary>
	public void SetVehicleKey()
	{
		VehicleKey = $"{Name}|{Year}";
	}

	public bool IsVisible { get; set; } = true;

    public bool AvailableInUS { get; set; } = true;

    public bool AvailableInCanada { get; set; } = true;
}
