/*
 * Maps ValteFen_PTGrouping_Lookup rows that assign a single-character PTGrouping to a combination
 * of vehicle, body code and pep code; no key attribute is declared.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Precision.Common.Data;

[Table("ValteFen_PTGrouping_Lookup")]
public class ValteFen_PowertrainLookup
{
    [Required, StringLength(50)] public string Vehicle { get; set; }

    [Required, StringLength(5)] public string BodyCode { get; set; }

    [Required, StringLength(5)] public string PepCode { get; set; }

    [Required, StringLength(1)] public char PTGrouping { get; set; }
}
