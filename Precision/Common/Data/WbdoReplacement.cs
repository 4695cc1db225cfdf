/*
 * Maps WBDO_Replacement rows, each giving a property and the code that replaces its initial code
 * for a vehicle and option. Several properties bind to differently named columns through Column.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Precision.Common.Data;

[Table("WBDO_Replacement")]
public class WbdoReplacement
{
	public string VehicleCatalogId { get; set; }
	[Column("ColumnName")]
	public string PropertyName { get; set; }
	[Column("Initial")]
	public string OriginalCode { get; set; }
	[Column("Replacement")]
	public string NewCode { get; set; }
	[Column("OptionCode")]
	public string OptionID { get; set; }
	public string VehicleKey { get; set; }
	[Column("UserDescription")]
	public string Description { get; set; }
}
