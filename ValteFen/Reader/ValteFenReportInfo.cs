using System.Globalization;
using Newtonsoft.Json;
using Serilog;

namespace ValteFen.Reader;

/// <summary>
/// The header or meta data of a ValteFen Report
/// </summary>
public class ValteFenReportInfo
{
    public ValteFenReportInfo() { }

    /// <summary>
    /// Needs at least three header lines; shorter input leaves every parsed field unset.
    /// </summary>
    public ValteFenReportInfo(string[] headers, bool isInUS)
    {
        RawTableData = headers;
        // The time uses a single-letter meridiem marker, so "14:05" becomes "02:05P".
        CompiledDate = DateTime.Now.ToString("MM/dd hh:mmt");

        if (headers.Length >= 3)
        {
            Dealer = headers[0];
            ReportName = headers[1];

            // The same slash date reads differently by locale: "03/04/2024" is March 4 in the US
            // and April 3 otherwise.
            var dateFormat = isInUS ? "M/d/yyyy" : "d/M/yyyy";

            var schedulingLine = headers.FirstOrDefault(x => x.Contains("Scheduling", StringComparison.OrdinalIgnoreCase));
            // Takes the first date-shaped text on the first line mentioning "Scheduling"; with no
            // such line the match fails.
            var schedulingDateMatch = System.Text.RegularExpressions.Regex.Match(schedulingLine ?? string.Empty, @"\d{1,2}/\d{1,2}/\d{4}");

            if (schedulingDateMatch.Success && DateTime.TryParseExact(
                        schedulingDateMatch.Value,
                        dateFormat,
                        CultureInfo.InvariantCulture,
                        DateTimeStyles.None,
                        out var schedulingParsedDate))
            {
                SchedulingStartDate = schedulingParsedDate;
            }
            else
            {
                // On failure SchedulingStartDate stays DateTime.MinValue, so IsStale reports true.
                Log.ForContext("SourceContext", nameof(ValteFenReportInfo))
                   .Warning("Unable to parse Scheduling Start Date from '{date}'", schedulingDateMatch.Value);
            }

            // The last header line must hold only the date; any extra text makes the exact parse
            // fail.
            if (DateTime.TryParseExact(
                    headers.Last(),
                    dateFormat,
                    CultureInfo.InvariantCulture,
                    DateTimeStyles.None,
                    out var parsedDate))
            {
                // Always stored in US order, whatever the input locale.
                ReportDate = parsedDate.ToString("MM/dd/yyyy");
                return;
            }

            Log.ForContext("SourceContext", nameof(ValteFenReportInfo))
                .Warning("Unable to parse report date from '{date}'", headers.Last());
        }
    }


    /// <summary>
    /// The Dealer the report belongs to
    /// </summary>
    public string? Dealer { get; private set; }

    /// <summary>
    /// The name associated with the type of ValteFen report.
    /// </summary>
    public string? ReportName { get; private set; }

    /// <summary>
    /// The date the report was compiled
    /// </summary>
    public string? ReportDate { get; private set; }

    /// <summary>
    /// The date the FT report was created
    /// </summary>
    public string? CompiledDate { get; private set; }


    /// <summary>
    /// The date associated with when a dealer report was scheduled
    /// </summary>
    public DateTime SchedulingStartDate { get; private set; }

    /// <summary>
    /// The collection of raw underlined data for the ValteFen report.
    /// </summary>
    [JsonIgnore]
    public string[]? RawTableData { get; private set; }

    /// <summary>
    /// Returns if the report is stale or not
    /// </summary>
    public bool IsStale => SchedulingStartDate < DateTime.Today;
}
