namespace Precision;

/// <summary>
/// Turns the vehicle names that reports use into the standard names, from the Vehicle_Name
/// table: report name → [standard name, client name].
/// </summary>
public static class VehicleNameFormatter
{
	static Dictionary<string, string[]> formats = new(StringComparer.OrdinalIgnoreCase);

	public static void SetStandardFormats(Dictionary<string, string[]> standardFormats)
	{
		formats = new Dictionary<string, string[]>(standardFormats, StringComparer.OrdinalIgnoreCase);
	}

	/// <summary>
	/// A name without a row stays as it is, trimmed.
	/// </summary>
	public static string Standardize(string vehicleName)
	{
		var name = vehicleName.Trim();
		return formats.TryGetValue(name, out var names) ? names[0] : name;
	}

	/// <summary>
	/// False when the name has no row; the names given are then the name itself, for a new row.
	/// </summary>
	public static bool GetStandardNames(string vehicleName, out string[] names)
	{
		var name = vehicleName.Trim();
		if (formats.TryGetValue(name, out names))
			return true;
		names = new[] { name, name };
		return false;
	}
}
