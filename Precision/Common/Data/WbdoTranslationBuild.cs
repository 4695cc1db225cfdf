/*
 * Maps vwWbdo_Translation_Build rows: a WersCode, VehicleKey, build, Hide flag and packages.
 * WbdoTranslation.Builds holds items of this type.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Precision.Common.Data;

[Table("vwWbdo_Translation_Build")]
public class WbdoTranslationBuild
{
	public string WersCode { get; set; }
	public string VehicleKey { get; set; }
	public string Build { get; set; }
	public bool Hide { get; set; }
	public string Packages { get; set; }
}
