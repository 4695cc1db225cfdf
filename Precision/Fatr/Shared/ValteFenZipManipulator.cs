/*
 * Opens a zip archive, parses each entry whose path contains "ValteFen" from its name, and decides
 * which entries to extract. The builder is used as a chain. Create opens the file and ReadEntries
 * parses the entries and drops ignored vehicles. SetIterations tags each entry as previous,
 * current or next model year, and SetDestinationDirectory sets the target folder.
 * ExtractValidEntriesToTempDirectory applies the year exclusions and writes the remaining entries
 * as html files. Excluded entries stay in the array with a message, so GetAllEntries reports them
 * too. VINReportDetail parses a differently laid out name and holds a report's headers and rows.
 */
using System.IO.Compression;
using Fatr;

namespace Precision.Fatr.Shared;

/// <summary>
/// One archive entry named like "ValteFen_&lt;dealer&gt;_&lt;vehicle&gt;_&lt;year&gt;..." plus its
/// extraction state.
/// </summary>
public class ValteFenZipEntry
{
    public readonly string EntryFileName;
    public readonly bool IsValteFenFile;
    public readonly string ModelYear;
    public readonly string VehicleName;
    public bool Downloaded = false;
    private readonly string rawDealerCode = string.Empty;
    private string destinationDirectory = "";

    public bool ShouldBeExtracted { get; set; } = true;

    /// <summary>
    /// Drops the first character of the raw code: "C12345" gives DealerCode "12345", and that
    /// leading 'C' is what IsCanadianDealer tests.
    /// </summary>
    public string DealerCode => this.rawDealerCode[1..];
    public bool IsCanadianDealer => this.rawDealerCode.StartsWith('C');
    /// <summary>
    /// An excluded entry reports its archive name instead. Otherwise dealer "12345", vehicle
    /// "Truck" and iteration "Cur" give "12345.Truck.Cur.html" under the destination directory. If
    /// SetDestinationDirectory was never called, the result is a bare relative name, since
    /// Path.Combine with "" returns the second part.
    /// </summary>
    public string DestinationFileName { get => ShouldBeExtracted ? Path.Combine(destinationDirectory, $"{DealerCode}.{VehicleName}.{Iteration}.html") : this.EntryFileName; }

    public string Message { get; set; }
    public string? Iteration { get; set; }
    public DateTime ReportDate { get; internal set; }
    public DateTime FileModifiedDate { get; private set; }
    public uint FileHash { get; private set; }
    public int ZipEntryIndex { get; private set; }

    public ValteFenZipEntry(string entryFileName)
    {
        this.EntryFileName = entryFileName;
        // Only ValteFen names are indexed further; a ValteFen name with fewer than four underscore
        // parts throws.
        var entryNameArray = entryFileName.Split('_');
        // Only the first underscore part is checked, case-insensitively:
        // "ValteFen_C12345_Truck_2024" gives raw dealer "C12345", a standardized vehicle name and
        // year "2024".
        this.IsValteFenFile = entryNameArray[0].Equals("ValteFen", StringComparison.OrdinalIgnoreCase);

        if (this.IsValteFenFile)
        {
            this.rawDealerCode = entryNameArray[1];
            this.VehicleName = VehicleNameFormatter.Standardize(entryNameArray[2]);
            // Kept as text; SetVehicleIteration parses it, and SetExclusions sorts it as a string,
            // which orders four-digit years the same as numbers.
            this.ModelYear = entryNameArray[3];
            return;
        }

        this.ShouldBeExtracted = false;
        this.Message = "Skipping: Not a ValteFen file";
    }

    public static ValteFenZipEntry Create(ZipArchiveEntry entry)
    {
        // ZipEntryIndex is the entry's position in the archive's Entries list; extraction finds
        // the entry again by this index, so the index only fits the archive it came from.
        return new ValteFenZipEntry(entry.Name)
        {
            FileModifiedDate = entry.LastWriteTime.DateTime,
            FileHash = entry.Crc32,
            ZipEntryIndex = entry.Archive.Entries.IndexOf(entry)
        };
    }

    public void SetToExcluded(string reason)
    {
        this.Message = "Skipping: " + reason;
        this.ShouldBeExtracted = false;
    }

    public void SetDestinationDirectory(string directory)
    {
        this.destinationDirectory = directory;
    }
}

/// <summary>
/// Chains reading, classifying and extracting ValteFen entries; owns the opened archive and
/// disposes it.
/// </summary>
public class ValteFenZipEntry_Builder : IDisposable
{
    public const string INVALID_YEAR_MESSAGE = "ModelYear out of range";
    public const string MISSING_VEHICLE_MESSAGE = "GetVehicleItteration failed: Not in CurrentVehicles";
    private ZipArchive archive;
    /// <summary>
    /// Empty until ReadEntries runs, so the later steps acting on these entries have nothing to
    /// work on before then.
    /// </summary>
    ValteFenZipEntry[] Entries = Array.Empty<ValteFenZipEntry>();

    private ValteFenZipEntry_Builder(ZipArchive archive)
    {
        this.archive = archive;
    }

    /// <summary>
    /// The builder owns the opened archive; disposing the builder is what closes it.
    /// </summary>
    public static ValteFenZipEntry_Builder Create(string zipFilePath) => new ValteFenZipEntry_Builder(ZipFile.OpenRead(zipFilePath));

    public ValteFenZipEntry_Builder ReadEntries()
    {
        // Filters on the full path, folders included, while the entry constructor checks only the
        // name, so a non-ValteFen name inside a "ValteFen" folder is kept but marked not to
        // extract. Vehicles in VehicleToIgnore are dropped entirely and never appear in
        // GetAllEntries.
        this.Entries = this.archive.Entries
            .Where(x => x.FullName.Contains("ValteFen", StringComparison.OrdinalIgnoreCase))
            .Select(x => ValteFenZipEntry.Create(x))
            .ExcludeSomeVehicles()
            .ToArray();

        return this;
    }

    public ValteFenZipEntry_Builder SetIterations(Common.Data.IVehicle[] currentVehicles)
    {
        // A vehicle missing from currentVehicles, or an empty list, throws
        // InvalidOperationException and the entry is skipped; other errors propagate.
        foreach (var entry in Entries.Where(x => x.ShouldBeExtracted))
        {
            try
            {
                int curVehicleYear = currentVehicles.GetCurrentModelYear(entry.VehicleName);
                entry.SetVehicleIteration(curVehicleYear);
            }
            catch (InvalidOperationException)
            {
                entry.SetToExcluded(MISSING_VEHICLE_MESSAGE);
            }
        }

        return this;
    }

    public ValteFenZipEntry_Builder SetExclusions(ValteFenZipEntry[] entries = null)
    {
        if (entries is null) entries = this.Entries;

        entries
            .Where(x => x.Iteration == VehicleIterations.Next)
            .SetAsExcluded(reason: INVALID_YEAR_MESSAGE);

        // Among previous-year entries, only the highest model year per dealer and vehicle
        // survives. With current year 2024, entries for 2023 and 2022 of one dealer and vehicle
        // keep 2023 and exclude 2022.
        entries
            .Where(entry => entry.Iteration == VehicleIterations.Previous)
            .GroupBy(entry => new { entry.DealerCode, entry.VehicleName })
            .SelectMany(vehicles => vehicles.OrderByDescending(x => x.ModelYear).Skip(1), (vehicles, v) => v)
            .SetAsExcluded(reason: INVALID_YEAR_MESSAGE);

        return this;
    }

    public ValteFenZipEntry_Builder SetDestinationDirectory(string destinationDirectory)
    {
        foreach (var entry in Entries)
        {
            entry.SetDestinationDirectory(destinationDirectory);
        }

        return this;
    }

    public ValteFenZipEntry_Builder ExtractValidEntriesToTempDirectory()
    {
        // Exclusions are applied here, after SetIterations has set the iterations they filter on,
        // so callers need not call SetExclusions themselves.
        SetExclusions(this.Entries);

        foreach (var entry in Entries.Where(x => x.ShouldBeExtracted))
        {
            // Blocks on the task from FileLocker.TryWaitForFileToUnlock before extracting over the
            // same path.
            FileLocker.TryWaitForFileToUnlock(entry.DestinationFileName).Wait();
            archive.Entries[entry.ZipEntryIndex].ExtractToFile(entry.DestinationFileName, overwrite: true);
            // Set only after ExtractToFile returns, so an entry whose extraction throws stays
            // false.
            entry.Downloaded = true;
        }

        return this;
    }

    public ValteFenZipEntry[] GetAllEntries()
    {
        return Entries;
    }

    public void Dispose()
    {
        this.archive.Dispose();
    }
}

public static class ValteFenExtensions
{
    public static void SetAsExcluded(this IEnumerable<ValteFenZipEntry> entries, string reason)
    {
        foreach (var entry in entries) entry.SetToExcluded(reason);
    }

    public static string[] VehicleToIgnore = { "TRANSIT CONNECT VAN", "TRANSIT CONNECT WAGON", "ECOSPORT", "EDGE", };
    public static IEnumerable<ValteFenZipEntry> ExcludeSomeVehicles(this IEnumerable<ValteFenZipEntry> entries)
    {
        return entries.Where(x => !VehicleToIgnore.Contains(x.VehicleName, StringComparer.OrdinalIgnoreCase));
    }
}

public static class VehicleIterations
{
    public static string Previous = "Pre", Current = "Cur", Next = "Nxt";

    public static int GetCurrentModelYear(this Common.Data.IVehicle[] currentVehicles, string vehicleName)
    {
        if (currentVehicles is null || currentVehicles.Length == 0) 
            throw new InvalidOperationException("CurrentVehicles is null or empty");

        // First throws InvalidOperationException when no vehicle matches, which SetIterations
        // treats as a skip.
        return currentVehicles.First(x => x.Name.Equals(vehicleName, StringComparison.OrdinalIgnoreCase)).Year;
    }
    public static void SetVehicleIteration(this ValteFenZipEntry entry, int curVehicleYear)
    {
        // A non-numeric year throws FormatException, which SetIterations lets through.
        int entryYear = int.Parse(entry.ModelYear);
        // With a current year of 2024, entry year 2024 gives "Cur", 2025 gives "Nxt" and 2023
        // gives "Pre".
        if (curVehicleYear == entryYear)
            entry.Iteration = Current;
        else if (entryYear > curVehicleYear)
            entry.Iteration = Next;
        else
            entry.Iteration = Previous;
    }
}

public class VINReportDetail
{
    public int Year;
    public string? DealerCode;
    public int VINIndex;
    public string? Vehicle;

    /// <summary>
    /// E.g. dealer "12345", vehicle "Truck" and year 2024 give "12345.Truck.2024.csv".
    /// </summary>
    public string FileName => $"{DealerCode}.{Vehicle}.{Year}.csv";

    public List<string> headers = new List<string>();
    public List<List<string>> rows = new List<List<string>>();
    public int SkippedRows;
    public int MalformedRows;
    public string? ErrorMessage;
    public int ZipEntryIndex;
    public DateTimeOffset LastWriteTime;

    public void SetHeaders(List<string> headers)
    {
        this.headers = headers;
        // Looked up before duplicates are renamed, giving the first "VIN" column, or -1 when there
        // is none.
        this.VINIndex = headers.IndexOf("VIN");

        // Repeats get numbered suffixes from the second occurrence on: headers A, B, A, A become
        // A, B, A-2, A-3. The renaming changes the list passed in, because it is stored rather
        // than copied.
        foreach (var item in headers
            .Select((t, i) => new { Text = t, Index = i })
            .GroupBy(g => g.Text)
            .Where(g => g.Count() > 1))
        {
            int count = 2;
            foreach (var x in item.Skip(1))
            {
                this.headers[x.Index] += "-" + count.ToString();
                count++;
            }
        }
    }

    public static VINReportDetail Create(ZipArchiveEntry entry)
    {
        // This name layout puts the dealer first, unlike ValteFen names.
        var entryNameArray = entry.Name.Split("_");
        // The third name part must parse as an integer, or int.Parse throws FormatException.
        return new VINReportDetail()
        {
            Vehicle = VehicleNameFormatter.Standardize(entryNameArray[1]),
            DealerCode = entryNameArray[0],
            Year = int.Parse(entryNameArray[2]),
            ZipEntryIndex = entry.Archive.Entries.IndexOf(entry),
            LastWriteTime = entry.LastWriteTime
        };
    }
}
