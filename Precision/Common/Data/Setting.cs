/*
 * Maps a row of the Settings table as application, property and value strings.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Precision.Common.Data
{
	[Table("Settings")]
	public class Setting
	{
		public string AppName { get; set; }
		public string Property { get; set; }
		public string Value { get; set; }
	}
}
