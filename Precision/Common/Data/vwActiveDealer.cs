/*
 * Holds a dealer row keyed by both DealerID and DealerName, with a password-expired flag and the
 * dealer's enabled features.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Precision.Common.Data;

public class vwActiveDealer
{
	[Key, Column(Order = 0)]
	public int DealerID { get; set; }

	[Key, Column(Order = 1), StringLength(50)]
	public string DealerName { get; set; }

	public bool PasswordExpired { get; set; }

	public DealerFeatures EnabledFeatures { get; set; }
}
