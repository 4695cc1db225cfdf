/*
 * Maps a row of the IDP_Settings table as an application name, a property and a value.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Precision.Common.Data
{
    [Table("IDP_Settings")]
    public class IDPSettings
    {
        public string AppName { get; set; }
        public string Property { get; set; }
        public string Value { get; set; }
    }
}
