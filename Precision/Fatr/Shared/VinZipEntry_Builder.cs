/*
 * Turns a zip of per-dealer CSV reports into ExtractVin records. The calls run in order: Create,
 * optionally SetDestinationDirectory, then OpenZipForReading, which keeps the archive open and
 * lists its .csv entries, then optional ExcludeEntries filters, then ExtractData, and finally
 * Dispose. ExtractData writes each entry to disk, splits it with SplitCsvLine, and maps its cells
 * onto properties or features through the shared Properties table and the caller's
 * featureToProperty mapping.
 */
using System.Globalization;
using System.IO.Compression;
using System.Reflection;
using Precision.Common.Data;

namespace Precision.Fatr.Shared;

/// <summary>
/// Reads the VIN report zip: one CSV entry per dealer, vehicle and year, named
/// "{DealerCode}_{Vehicle}_{Year}_...csv", with a header row that holds a VIN column. Each entry
/// kept is extracted as "{DealerCode}.{Vehicle}.{Year}.csv" and its rows become ExtractVins: a
/// column named like an ExtractVin property (directly or through the feature mapping) sets it,
/// every other non-empty cell becomes a feature (column name, code).
/// </summary>
public class VinZipEntry_Builder : IDisposable
{
	/// <summary>
	/// Built once per process. The lookup is case-insensitive, so a column "dealercode" sets
	/// DealerCode. Features is left out so that no column can replace the list that unmatched cells
	/// are added to.
	/// </summary>
	static readonly Dictionary<string, PropertyInfo> Properties = typeof(ExtractVin).GetProperties()
		.Where(x => x.CanWrite && x.Name != nameof(ExtractVin.Features))
		.ToDictionary(x => x.Name, StringComparer.OrdinalIgnoreCase);

	private readonly string zipFilePath;
	private readonly Serilog.ILogger log;
	private readonly Dictionary<string, string> featureToProperty;
	/// <summary>
	/// With the empty default, Path.Combine leaves the bare file name, so files are extracted into
	/// the current working directory.
	/// </summary>
	private string destinationDirectory = "";
	private ZipArchive archive;
	/// <summary>
	/// Starts empty so that ExcludeEntries and ExtractData do nothing if they are called before
	/// OpenZipForReading.
	/// </summary>
	private VINReportDetail[] entries = Array.Empty<VINReportDetail>();

	private VinZipEntry_Builder(string zipFilePath, Serilog.ILogger log, Dictionary<string, string> featureToProperty)
	{
		this.zipFilePath = zipFilePath;
		this.log = log;
		this.featureToProperty = featureToProperty;
	}

	public static VinZipEntry_Builder Create(string zipFilePath, Serilog.ILogger log, Dictionary<string, string> featureToProperty)
		=> new VinZipEntry_Builder(zipFilePath, log, featureToProperty);

	public VinZipEntry_Builder SetDestinationDirectory(string directory)
	{
		destinationDirectory = directory;
		return this;
	}

	public VinZipEntry_Builder OpenZipForReading()
	{
		// The archive stays open until Dispose, because ExtractData reads its entries later by
		// ZipEntryIndex.
		archive = ZipFile.OpenRead(zipFilePath);
		entries = archive.Entries
			.Where(x => x.Name.EndsWith(".csv", StringComparison.OrdinalIgnoreCase))
			.Select(VINReportDetail.Create)
			.ToArray();
		return this;
	}

	public VinZipEntry_Builder ExcludeEntries(Func<VINReportDetail, bool> exclude)
	{
		var excluded = entries.Where(exclude).ToArray();
		foreach (var entry in excluded)
			log.Information("Skipping {file}: excluded", entry.FileName);
		// Skipped entries are logged before they are removed, so each exclusion leaves a trace.
		entries = entries.Except(excluded).ToArray();
		return this;
	}

	public VinZipEntry_Builder ExtractData(out ExtractVin[] vins)
	{
		var result = new List<ExtractVin>();
		foreach (var entry in entries)
		{
			var path = Path.Combine(destinationDirectory, entry.FileName);
			// overwrite: true lets a rerun into the same directory replace earlier extractions
			// instead of throwing.
			archive.Entries[entry.ZipEntryIndex].ExtractToFile(path, overwrite: true);
			// Blank lines are dropped before anything else, so the header is the first non-blank
			// line. A file of only blank lines is skipped with no error message.
			var lines = File.ReadAllLines(path).Where(x => x.Trim().Length > 0).Select(SplitCsvLine).ToList();
			if (lines.Count == 0) continue;

			entry.SetHeaders(lines[0].ToList());
			if (entry.VINIndex == -1)
			{
				entry.ErrorMessage = "No VIN column";
				log.Warning("{file}: {error}", entry.FileName, entry.ErrorMessage);
				continue;
			}

			foreach (var row in lines.Skip(1))
			{
				// A repeated header row is skipped; a row of another width is malformed.
				if (row[entry.VINIndex] == "VIN") { entry.SkippedRows++; continue; }
				if (row.Length != entry.headers.Count) { entry.MalformedRows++; continue; }
				entry.rows.Add(row.ToList());
				result.Add(CreateExtractVin(entry, row));
			}
			log.Information("{file}: {rows} rows, {skipped} skipped, {malformed} malformed", entry.FileName, entry.rows.Count, entry.SkippedRows, entry.MalformedRows);
		}

		vins = result.ToArray();
		return this;
	}

	private ExtractVin CreateExtractVin(VINReportDetail entry, string[] row)
	{
		var vin = new ExtractVin
		{
			FileName = entry.FileName,
			DealerCode = entry.DealerCode,
			Vehicle = entry.Vehicle,
			ModelYear = entry.Year,
			CreatedDateTime = entry.LastWriteTime.DateTime,
		};

		for (int i = 0; i < row.Length; i++)
		{
			var header = entry.headers[i];
			var value = row[i].Trim();
			// The mapped name is tried first and the raw header second. So a column mapped to a
			// property sets that property, and an unmapped column whose name is already a property
			// name still sets it.
			var name = featureToProperty.TryGetValue(header, out var mapped) ? mapped : header;
			if (Properties.TryGetValue(name, out var property) || Properties.TryGetValue(header, out property))
			{
				// An empty cell leaves the property at its default and does not become a feature
				// either.
				if (value.Length > 0) property.SetValue(vin, Parse(value, property.PropertyType));
			}
			else if (value.Length > 0)
			{
				// The VIN comes from the raw, untrimmed cell, unlike the trimmed value used for
				// the feature.
				vin.Features.Add(new ExtractVinFeature(header, value) { DealerCode = entry.DealerCode, VIN = row[entry.VINIndex] });
			}
		}
		return vin;
	}

	private static object Parse(string value, Type type)
	{
		// Nullable types are unwrapped so that int? and DateTime? parse like int and DateTime. For
		// example, "2025" becomes 2025, "x" becomes null, and any other type keeps the string.
		type = Nullable.GetUnderlyingType(type) ?? type;
		if (type == typeof(int)) return int.TryParse(value, out var i) ? i : null;
		// The invariant culture makes dates parse the same way on every machine.
		if (type == typeof(DateTime)) return DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : null;
		return value;
	}

	/// <summary>
	/// Splits a CSV line on commas outside double quotes; "" inside quotes is a quote.
	/// </summary>
	private static string[] SplitCsvLine(string line)
	{
		var cells = new List<string>();
		var cell = new System.Text.StringBuilder();
		bool quoted = false;
		for (int i = 0; i < line.Length; i++)
		{
			var c = line[i];
			// A doubled quote inside quotes is kept as one quote character. Tracing a,"b,""c""",d
			// gives the cells a, b,"c", and d.
			if (c == '"' && quoted && i + 1 < line.Length && line[i + 1] == '"') { cell.Append('"'); i++; }
			else if (c == '"') quoted = !quoted;
			else if (c == ',' && !quoted) { cells.Add(cell.ToString()); cell.Clear(); }
			else cell.Append(c);
		}
		// The last cell is always added, so an empty line gives one empty cell and a trailing
		// comma gives an empty final cell.
		cells.Add(cell.ToString());
		return cells.ToArray();
	}

	public void Dispose()
	{
		// The null check allows Dispose when OpenZipForReading was never called.
		archive?.Dispose();
	}
}
