/*
 * Row of POF_Anchor_Columns; the context marks it keyless, so EF Core can read these rows but
 * cannot save changes to them.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Precision.Common.Data
{
		[Table("POF_Anchor_Columns")]
    public class AnchorColumn
    {
        [Column("Vehicle")]
		public string VehicleName { get; set; }
		public string ColumnName { get; set; }
		public string Options { get; set; }
    }
}
