/*
 * Turns one saved HTML report into flat records. The reader keeps the parsed report info and a
 * SectionTable array as shared state, and the fluent steps must run in the order
 * LoadValteFensFromFile chains them: read, validate, clean, fill category cells, optionally dump a
 * CSV, then project. Parsing builds SectionTable, ChildDataTable and RawValteFenRow objects, and
 * the cleaning steps change their string arrays in place. ToValteFenRecords consumes the tables,
 * so each read yields records only once.
 */
using HtmlAgilityPack;
using Newtonsoft.Json;
using Precision.Common;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace ValteFen.Reader
{
    public class RawHtmlReader
    {
        public ValteFenReportInfo? ReportInfo { get; private set; }
        public string Period { get; private set; } = string.Empty;

        private readonly string filePath;
        /// <summary>
        /// Null until ReadHtmlFile runs, and null again once ToValteFenRecords starts enumerating.
        /// Every step in between dereferences it with !, so each one needs a prior read.
        /// </summary>
        private SectionTable[]? SectionTables;
        private readonly Serilog.ILogger log = Serilog.Log.ForContext(Serilog.Core.Constants.SourceContextPropertyName, nameof(RawHtmlReader));
        /// <summary>
        /// Supplies the country that sets date order and the dealer fields copied onto every
        /// record.
        /// </summary>
        private readonly Compiler.Data.DealerVehicle vehicle;

        public RawHtmlReader(Compiler.Data.DealerVehicle vehicle, string file)
        {
            this.vehicle = vehicle;

            filePath = file;
            var pathParts = Path.GetFileName(filePath).Split('.');
            // The third dot-separated part of the file name picks the period. For
            // report.x.cur.html that part is "cur", giving Current; any other value gives
            // Previous. A name with fewer than two dots throws IndexOutOfRangeException.
            Period = pathParts[2].Equals("cur", StringComparison.OrdinalIgnoreCase) ? "Current" : "Previous";
        }

        public Compiler.Data.ValteFenRecord[] LoadValteFensFromFile(bool writeToCsvFile)
        {            
            // Every log event inside the chain carries the file name. ToArray forces the lazy
            // record sequence while this scope is still open.
            using (Serilog.Context.LogContext.PushProperty("FileName", Path.GetFileName(filePath)))
            {
        // Order matters: cleaning must come before the category fill so the copied value is
        // cleaned, and the CSV is written before ToValteFenRecords, which clears SectionTables.
        return ReadHtmlFile()
          .ThrowIfMalformed()
          .CleanValteFenData()
          .AddCategoryDescriptionToEveryRow()
          .WriteCsvFile(writeToCsvFile)
          .ToValteFenRecords()
          .ToArray();
      }
    }

    public RawHtmlReader WriteCsvFile(bool writeCsvFile)
    {
      byte[] CreateCsvEntry(RawValteFenRow row)
      {
        // Values are joined with commas in column order, one line per row, and null cells become
        // empty fields.
        var line = string.Join(",", row.Values!) + Environment.NewLine;
        return Encoding.UTF8.GetBytes(line);
      }

      // When no dump is wanted or no usable path is found, nothing is written and this is returned
      // so the chain continues.
      if (!writeCsvFile) { return this; }
      if (!TryGetCsvFilePath(filePath, out var csvFilePath))
        return this;

      // File.OpenWrite does not truncate an existing file, so the deletion done in
      // TryGetCsvFilePath keeps old bytes from trailing the new content.
      using var stream = File.OpenWrite(csvFilePath);
      foreach (var d in SectionTables!)
      {
        // Add header: category, subcategory
        var header = Encoding.UTF8.GetBytes($"{Environment.NewLine}{d.Category},{d.SubCategory}{Environment.NewLine}------------,----------");
        stream.Write(header);

        foreach (var c in d.ChildTables!)
        {
          // Add page spacing between child tables. Child tables are subsets of categoryname only (child table has multiple subcategories)
          stream.Write(Encoding.UTF8.GetBytes(Environment.NewLine));

          foreach (var r in c.Rows!)
            stream.Write(CreateCsvEntry(r));
        }
      }

      Serilog.Log.Information("Raw data saved to '{path}'", csvFilePath);
      return this;
    }

    /// <summary>
    /// Try to get the csv file path that does not already exist. 
        /// Attempts to cleanup existing files (in case they are locked)
    /// </summary>
    /// <param name="filePath"></param>
    /// <param name="csvFilePath"></param>
    /// <returns></returns>
    internal static bool TryGetCsvFilePath(string filePath, out string csvFilePath)
    {
      // The first try is <name>.csv beside the HTML file, and each failed delete moves on to
      // <name>_1.csv, <name>_2.csv and so on. With cnt starting at 1 and the loop ending at 5,
      // four paths are tried (the base name, then _1 to _3) before giving up.
      var cnt = 1;
      csvFilePath = Path.Combine(Path.GetDirectoryName(filePath)!, Path.GetFileNameWithoutExtension(filePath) + ".csv");

      while (cnt < 5)
      {
                try
                {
          if (File.Exists(csvFilePath))
          {
                File.Delete(csvFilePath);
          }
                    // A path that does not exist, or that was just deleted, is free to use.
                    return true;                    
      }
                catch (Exception)
                {
          // move on. get the next file name in the sequence
          var fName = $"{Path.GetFileNameWithoutExtension(filePath)}_{cnt++}.csv";
          csvFilePath = Path.Combine(Path.GetDirectoryName(filePath)!, fName);   
      }
      }

      // Returning false makes WriteCsvFile skip the dump without failing the load.
      Serilog.Log.Warning("Cannot write csv file '{path}'. The file is locked", csvFilePath);
      return false;
    }

    public RawHtmlReader ReadHtmlFile()
    {
      log.Verbose("Reading html file");
      var doc = new HtmlDocument();
      doc.Load(filePath);

      // Only the exact string USA makes ValteFenReportInfo read dates month first; any other
      // country reads them day first.
      var usDate = vehicle.Country == "USA";
      ReportInfo = new ValteFenReportInfo(doc.SelectReportInfo(), usDate);
      log.Information("Report Info: {info}", ReportInfo.RawTableData);

      // Tables whose Parse returns null are dropped; the ! only quiets nullable analysis on the
      // filtered array.
      SectionTables = doc.SelectSectionTables()
          .Select(x => SectionTable.Parse(x))
          .Where(x => x != null)
          .ToArray()!;

      return this;
    }

    public RawHtmlReader AddCategoryDescriptionToEveryRow()
    {
      foreach (var child in SectionTables!.SelectMany(x => x.ChildTables!).ToArray())
      {
        // Empty child tables are skipped, because First would throw on them.
        if (!child.Rows!.Any())
          continue;

        // Every row in a child table gets the first row's first cell. Rows without their own label
        // start with the empty value from RawValteFenRow.Parse. So [Sedan, 2dr, ...] followed by
        // ["", 4dr, ...] becomes two rows labelled Sedan.
        var categoryDescription = child.Rows!.First().Values!.First();
        child.Rows!.ForEach(x => x.Values![0] = categoryDescription).Consume();
      }

      return this;
    }

    public RawHtmlReader CleanValteFenData()
    {
      // CleanUpText rewrites each row's Values array in place, so nothing needs to be reassigned.
      SectionTables!
        .SelectMany(x => x.ChildTables!)
        .SelectMany(x => x.Rows!)
        .Select(x => x.Values!)
                .ForEach(Extensions.CleanUpText)
                .Consume();

            return this;
        }
        
    public RawHtmlReader ThrowIfMalformed()
      {
        // Missing report headers only log a warning. The checks below throw
        // MalformedHtmlFileException only when every section table lacks the item, so a partly
        // broken file still loads.
        if (!ReportInfo!.RawTableData!.Any())
          log.Warning("No Report Headers were found. Verify method {method} is working correctly", nameof(HtmlExtensions.SelectReportInfo));

        if (!SectionTables!.Any())
          throw new MalformedHtmlFileException($"No section tables were found. Verify method {nameof(HtmlExtensions.SelectSectionTables)} is working correctly");

        if (SectionTables!.All(x => string.IsNullOrEmpty(x.Category)))
          throw new MalformedHtmlFileException($"No Categories were found. Verify method {nameof(HtmlExtensions.SelectCategoriesFromSectionTable)} is working correctly");

        if (SectionTables!.All(x => string.IsNullOrEmpty(x.SubCategory)))
          throw new MalformedHtmlFileException($"No SubCategories were found. Verify method {nameof(HtmlExtensions.SelectCategoriesFromSectionTable)} is working correctly");

        if (SectionTables!.All(x => !x.ChildTables!.Any()))
          throw new MalformedHtmlFileException($"No child tables were found. Verify method {nameof(HtmlExtensions.SelectChildTablesFromSectionTable)} is working correctly");

        if (SectionTables!.All(x => x.TotalRows == 0))
          throw new MalformedHtmlFileException($"No rows found. Verify method {nameof(HtmlExtensions.SelectDataRows)} is working correctly");

        // Tables that are empty on their own are reported but kept; they simply yield no records.
        foreach (var d in SectionTables!.Where(x => x.TotalRows == 0))
          log.Warning("{cat}/{sub} has some empty tables", d.Category, d.SubCategory);

        return this;
      }

    public IEnumerable<Compiler.Data.ValteFenRecord> ToValteFenRecords()
    {
      // This is an iterator, so the queue copy and the clearing of SectionTables happen on the
      // first MoveNext, not at the call. After that, any other step would hit a null
      // SectionTables, which is why this step must run last.
      var queue = new Queue<SectionTable>(SectionTables!);
      SectionTables = null;

      // Per-file fields are set once here. The with expressions below copy this record, first
      // adding the section's categories and then each row's values.
      var fileRecord = new Compiler.Data.ValteFenRecord
      {
        DealerID = vehicle.DealerID,
        DealerCode = vehicle.DealerCode,
        VehicleName = vehicle.VehicleName,
        Period = this.Period,
        SummaryOrDetail = "Detail"
      };

      while (queue.TryDequeue(out var sectionTable))
      {
        var sectionRecord = fileRecord with
        {
          Category = sectionTable.Category,
          SubCategory = sectionTable.SubCategory,
        };

        foreach (var d in sectionTable.ChildTables!)
        {
          foreach (var valteFenRow in d.Rows!)
          {
            // Each row must hold at least 26 values, or the indexing throws. Columns 0 and 1 fill
            // both the raw and the plain descriptions with the same text, and columns 8 and 9 are
            // not read. Blank or unparsable cells become null.
            yield return sectionRecord with
            {
              RawCategoryDescription = valteFenRow.Values![0],
              CategoryDescription = valteFenRow.Values![0],

              RawSubCategoryDescription = valteFenRow.Values![1],
              SubCategoryDescription = valteFenRow.Values![1],

              DealerSalesAvgDOL = valteFenRow.ConvertToShort(2),
              DealerSalesTotal = valteFenRow.ConvertToShort(3),
              DealerSalesMix = valteFenRow.ConvertToPercent(4),
              DealerInventoryAvgDOL = valteFenRow.ConvertToShort(5),
              DealerInventoryVolume = valteFenRow.ConvertToShort(6),
              DealerInventoryInTransit = valteFenRow.ConvertToShort(7),
              MarketAreaSalesAvgDOL = valteFenRow.ConvertToShort(10),
              MarketAreaSalesTotal = valteFenRow.ConvertToShort(11),
              MarketAreaSalesMix = valteFenRow.ConvertToPercent(12),
              MarketAreaInventoryAvgDOL = valteFenRow.ConvertToShort(13),
              MarketAreaInventoryVolume = valteFenRow.ConvertToShort(14),
              MarketAreaInventoryInTransit = valteFenRow.ConvertToShort(15),
              MarketAreaInventoryTotal = valteFenRow.ConvertToShort(16),
              MarketAreaInventoryMix = valteFenRow.ConvertToPercent(17),
              RegionSalesAvgDOL = valteFenRow.ConvertToShort(18),
              RegionSalesTotal = valteFenRow.ConvertToShort(19),
              RegionSalesMix = valteFenRow.ConvertToPercent(20),
              RegionInventoryAvgDOL = valteFenRow.ConvertToShort(21),
              RegionInventoryVolume = valteFenRow.ConvertToShort(22),
              RegionInventoryInTransit = valteFenRow.ConvertToShort(23),
              RegionInventoryTotal = valteFenRow.ConvertToShort(24),
              RegionInventoryMix = valteFenRow.ConvertToPercent(25),
            };
          }
        }
      }
    }

    public class SectionTable
    {
      public string? Category { get; init; }
      public string? SubCategory { get; init; }
      public ChildDataTable[]? ChildTables { get; init; } = Array.Empty<ChildDataTable>();

      /// <summary>
      /// Counts the rows kept after skipped rows were dropped, across all child tables.
      /// </summary>
      public int TotalRows => ChildTables!.Sum(x => x.Rows!.Count());

      public static SectionTable? Parse(HtmlNode dataTable)
      {
        var (category, subCategory) = GetCategories(dataTable);

        var childTables = dataTable.SelectChildTablesFromSectionTable()
          ?.Select(tbody => ChildDataTable.Parse(tbody))
          .Where(x => x != null)
          .ToArray();

        if (childTables == null)
          return null;

        return new SectionTable
        {
          Category = category,
          SubCategory = subCategory,
          ChildTables = childTables
        };
      }

      private static (string? category, string? subCategory) GetCategories(HtmlNode table)
      {
        var categories = table.SelectCategoriesFromSectionTable();
        if (categories == null)
          return (null, null);

        // Category and SubCategory are the inner text of the first two family header cells. A
        // missing cell leaves its value null, so a table with only one such header has no
        // SubCategory.
        var category = categories.ElementAtOrDefault(0)?.InnerText;
        var subCategory = categories.ElementAtOrDefault(1)?.InnerText;
        return (category, subCategory);
      }
    }

    public class ChildDataTable
    {
      public RawValteFenRow[]? Rows { get; init; }

      public static ChildDataTable Parse(HtmlNode dataTable)
      {
        // Rows that ShouldSkipRow rejects come back null and are filtered out here, so Rows holds
        // only data rows.
        var rows = dataTable.SelectDataRows()
          .Select(tr => RawValteFenRow.Parse(tr))
          .Where(x => x != null)
          .ToArray();

        return new ChildDataTable { Rows = rows! };
      }
    }

    public class RawValteFenRow
    {
      public string[]? Values { get; init; }

      public int? ConvertToInt(int index)
      {
        if (string.IsNullOrWhiteSpace(Values![index]))
          return null;

        if (int.TryParse(Values[index], out var value))
          return value;

        return null;
      }

      public short? ConvertToShort(int index)
      {
        // short.TryParse uses the current culture with integer style. So "40000" (out of range),
        // "1,234" or "12.5" give null rather than an exception.
        if (string.IsNullOrWhiteSpace(Values![index]))
          return null;

        if (short.TryParse(Values[index], out var value))
          return value;

        return null;
      }

      /// <summary>
      /// The percent sign was stripped earlier, so "12.5" stays 12.5; StandardizeMixPercents makes
      /// it a fraction. Parsing uses the current culture.
      /// </summary>
      public decimal? ConvertToPercent(int index)
      {
        if (string.IsNullOrWhiteSpace(Values![index]))
          return null;

        if (decimal.TryParse(Values[index], out var value))
          return value;

        return null;
      }

      public static RawValteFenRow? Parse(HtmlNode tableRow)
      {
        var values = new List<string>();
        if (tableRow.ShouldSkipRow())
          return null;

        // The empty value takes index 0, where AddCategoryDescriptionToEveryRow later writes the
        // table's first label, and it pushes the cell texts one place right.
        if (tableRow.IsRowMissingCategoryDescription())
          values.Add("");

        // The texts come from every td under the row, in document order.
        var cells = tableRow.SelectNodes(tableRow.XPath + "//td")
          .Select(x => x.InnerText)
          .ToArray();
        values.AddRange(cells);

        return new RawValteFenRow { Values = values.ToArray() };
      }
    }

    public class ValteFenReportInfo
    {
      public ValteFenReportInfo()
      {
      }

      public ValteFenReportInfo(string[] headers, bool isInUS)
      {
        RawTableData = headers;
        // CompiledDate records when this object was built, in 12-hour form with only the first
        // letter of the AM/PM marker.
        CompiledDate = DateTime.Now.ToString("MM/dd hh:mmt");

        // With fewer than three headers, only RawTableData and CompiledDate are set, and the dates
        // keep their defaults.
        if (headers.Length >= 3)
        {
          Dealer = headers[0];
          ReportName = headers[1];

          var dateFormat = isInUS ? "M/d/yyyy" : "d/M/yyyy";
          // The first header that mentions Scheduling, in any case, supplies the start date. The
          // regex takes its first d/d/dddd-shaped token, and the country flag sets the order: 4/5
          // reads as month 4, day 5 in the US and as day 4, month 5 elsewhere.
          var schedulingHeader = headers.FirstOrDefault(x => x.Contains("Scheduling", StringComparison.OrdinalIgnoreCase)) ?? string.Empty;
          var match = Regex.Match(schedulingHeader, "\\d{1,2}/\\d{1,2}/\\d{4}");
          if (match.Success && DateTime.TryParseExact(match.Value, dateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var schedulingStart))
            SchedulingStartDate = schedulingStart;
          else
            Serilog.Log.ForContext(Serilog.Core.Constants.SourceContextPropertyName, nameof(ValteFenReportInfo))
              .Warning("Unable to parse Scheduling Start Date from '{date}'", match.Value);

          // The whole last header must be a date in the same order. On success it is stored as
          // MM/dd/yyyy text, and the constructor returns before the warning.
          if (DateTime.TryParseExact(headers.Last(), dateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var reportDate))
          {
            ReportDate = reportDate.ToString("MM/dd/yyyy");
            return;
          }

          Serilog.Log.ForContext(Serilog.Core.Constants.SourceContextPropertyName, nameof(ValteFenReportInfo))
            .Warning("Unable to parse report date from '{date}'", headers.Last());
        }
      }

      public string? Dealer { get; private set; }
      public string? ReportName { get; private set; }
      public string? ReportDate { get; private set; }
      public string? CompiledDate { get; private set; }
      public DateTime SchedulingStartDate { get; private set; }

      /// <summary>
      /// Newtonsoft leaves this out of JSON output; ReadHtmlFile still logs the raw lines.
      /// </summary>
      [JsonIgnore]
      public string[]? RawTableData { get; private set; }

      /// <summary>
      /// An unparsed start date stays DateTime.MinValue, so such a report always counts as stale.
      /// Otherwise, any start date before today makes it stale.
      /// </summary>
      public bool IsStale => SchedulingStartDate < DateTime.Today;
    }
  }
}
