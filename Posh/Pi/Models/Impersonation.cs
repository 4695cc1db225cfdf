namespace Posh.Pi.Models;

/// <summary>
/// A dealer code the app signs in as for a division (F, L or C).
/// </summary>
public class Impersonation
{
	public int DealerID { get; set; }
	public string DealerCode { get; set; }
	public string DivisionCode { get; set; }
}
