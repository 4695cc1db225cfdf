/*
 * Maps vwWbdo_Translation rows, each with a WersCode, VehicleKey, ConcepCode, description,
 * category, packages and a list of WbdoTranslationBuild items. Equals and hashing use only
 * WersCode and ConcepCode, so rows that differ only in VehicleKey count as one item in sets and
 * dictionaries. The older members are obsolete as errors and NotMapped, so using them fails to
 * compile and they are not read from the table.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Precision.Common.Data;

[Table("vwWbdo_Translation")]
public class WbdoTranslation
{
	[Obsolete("CP-55: Use WersCode instead", true), NotMapped]
	public string WbdoID { get; set; }

	[StringLength(150)]
	[Obsolete("CP-55: Use VehicleKey instead", true), NotMapped]
	public string VehicleCatalogId { get; set; }

	[Obsolete("CP-55: Use Description instead", true), NotMapped, StringLength(150)]
	public string UserDescription { get; set; }

	[Obsolete("CP-55: Use ConcepCode instead", true), NotMapped, StringLength(10)]
	public string ConcepId { get; set; }

	[Obsolete("CP-55: No longer in use", true), NotMapped]
	public byte ImportRank { get; set; }

	[Obsolete("CP-55: No longer in use", true), NotMapped]
	[Column("ImportBuild")]
	public string Restrictions { get; set; }

	[Obsolete("CP-55: No longer in use", true), NotMapped]
	public string State { get; set; }

	[Obsolete("CP-55: No longer in use", true), NotMapped]
	public string[] RestrictionArray { get; private set; }
	[Obsolete("CP-55: No longer in use", true), NotMapped]
	public string[] StateArray { get; private set; }
	[Obsolete("CP-55: Use Packages instead", true), NotMapped, StringLength(200)]
	public string IgnoreOnPackages { get; set; }
	public string WersCode { get; set; }
	public string VehicleKey { get; set; }
	public string ConcepCode { get; set; }
	[Required, StringLength(150)]
	public string Description { get; set; }
	[StringLength(50)]
	public string Category { get; set; }
	public string Packages { get; set; }
	/// <summary>
	/// Starts as an empty list so that builds can be added without a null check.
	/// </summary>
	public ICollection<WbdoTranslationBuild> Builds { get; set; } = new List<WbdoTranslationBuild>();
	public bool? GlobalHide { get; set; }

	public override string ToString()
	{
		// Null parts join as empty text; ConcepCode "C1" and Description "Trim" give "C1 (Trim)".
		return ConcepCode + " (" + Description + ")";
	}

	/// <summary>
	/// Two translations are equal when their WersCode and ConcepCode are.
	/// </summary>
	public override bool Equals(object obj)
	{
		return obj is WbdoTranslation other && WersCode == other.WersCode && ConcepCode == other.ConcepCode;
	}

	public override int GetHashCode()
	{
		// Joining both codes gives equal objects equal hashes. "AB" with "C" and "A" with "BC"
		// share a hash but still differ under Equals.
		return (WersCode + ConcepCode).GetHashCode();
	}

	[Obsolete("No longer in use", true)]
	public void InitArrays()
	{
		// Splits on '|' and trims each part, so "a | b" gives ["a","b"]; a null source gives an
		// empty array.
		RestrictionArray = Restrictions?.Split('|').Select(x => x.Trim()).ToArray() ?? Array.Empty<string>();
		StateArray = State?.Split('|').Select(x => x.Trim()).ToArray() ?? Array.Empty<string>();
	}
}
