/*
 * Reads one dealer vehicle's HTML report files into records, runs them through a fixed chain of
 * standardizers and fabricators, and writes the result and a progress row to the database.
 * CompileAndSaveValteFens drives the flow: ReadValteFensFromFile appends each file's records to
 * the shared ValteFenRecords list, Compile replaces that list with the compiled records plus one
 * compiled copy per specialty config, and the save follows. Progress is filled in by the reading,
 * compiling and saving steps, and it is written in a finally block once compiling begins.
 */
using ValteFen.Compiler.Data;
using ValteFen.Compiler.Fabrication;
using ValteFen.Compiler.Standardizations;
using ValteFen.Reader;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.Extensions.Configuration;

using Newtonsoft.Json;

using Precision.Common;

using Serilog;
using Serilog.Context;

namespace ValteFen.Compiler;

public class ValteFenCompiler
{
    protected readonly ILogger log;

    protected internal readonly StandardizationFactory _standards;

    protected internal readonly FabricationFactory _fab;

    private readonly LocalDbContext db;

    public ValteFenProgress Progress { get; init; }

    public readonly string ValteFenDirectory;

    public readonly DealerVehicle Vehicle;

    protected readonly ConfigurationStoreFactory.ConfigurationStore store;

    /// <summary>
    /// Matches files named by dealer code, then vehicle name, then any middle part; for example,
    /// dealer code D01 and vehicle Truck give D01.Truck.*.html.
    /// </summary>
    public string FileFilter => Vehicle.DealerCode + "." + Vehicle.VehicleName + ".*.html";

    public Journal Journal { get; set; }

    public bool ForceLogDataIntegrityDetails { get; set; } = false;

    /// <summary>
    /// Grows with each ReadValteFensFromFile call, and Compile replaces it with the compiled
    /// output.
    /// </summary>
    public List<ValteFenRecord> ValteFenRecords { get; set; } = new();

    public ValteFenCompiler(LocalDbContext db, StandardizationFactory standardsFactory, FabricationFactory fabFactory, Journal journal,
        DealerVehicle vehicle, IConfiguration config, ConfigurationStoreFactory.ConfigurationStore store)
    {
        log = Log.ForContext<ValteFenCompiler>();
        ValteFenDirectory = config.GetSection("ValteFenDirectory").Value;

        // A missing setting gives a null path, which Directory.Exists reports as absent, so
        // construction fails here instead of when files are listed.
        if (!Directory.Exists(ValteFenDirectory))
        {
            log.Error("Directory not found {ValteFenDirectory}", ValteFenDirectory);
            throw new DirectoryNotFoundException(ValteFenDirectory);
        }

        this.store = store;
        Vehicle = vehicle;
        this.db = db;
        _standards = standardsFactory;
        _fab = fabFactory;
        Journal = journal;

        // Progress starts as imported; the compile and save failure paths set Imported to false,
        // and CompiledOn is set only after a successful save.
        Progress = new ValteFenProgress()
        {
            DealerID = vehicle.DealerID,
            VehicleName = vehicle.VehicleName,
            DealerCode = vehicle.DealerCode,
            UpdatedOn = DateTime.Now,
            Imported = true,
            DealerVehicle = vehicle
        };
    }

    public void CompileValteFensForTesting()
    {
        // Runs the pipeline directly on the current records, without the copying, integrity
        // validation and specialty passes that Compile adds.
        ValteFenRecords = CompileValteFens(ValteFenRecords.ToArray()).ToList();
    }

    /// <summary>
    /// Each step takes the array returned by the one before it, so the order below is the order of
    /// processing. ApplyStandards steps resolve their standardizer through StandardizationFactory,
    /// which marks the step's type name complete in the Journal after it returns.
    /// AppendFabricatedRecords steps go through FabricationFactory. Fingerprints are set again
    /// after fabrication and the specialty strip, and SetFingerprintIfMissing runs before
    /// RemoveDuplicates.
    /// </summary>
    public ValteFenRecord[] CompileValteFens(ValteFenRecord[] valteFenRecords)
    {
        // Standardizers can alter Raw Data

        return valteFenRecords

            // Attentions:
            //      There are more than 1 single standardizer which transforms the RAW Data such that OriginalData of the records
            //      contain modifications.

            // standards are applied in order

            // CLEAN up
            .ApplyStandards<StandardizeMixPercents>(_standards)             // clean up #          //L1
            .ApplyStandards<StandardizeCategoryNames>(_standards)           // cats Description    //L2
            .ApplyStandards<StandardizeIYST>(_standards)                    // IYST                //L4

            .ApplyStandards<StandardizeSetConcepCodes>(_standards)          // Conceptual          //L5

            //Basic Corrections
            .ApplyStandards<StandardizeOptionsToDelete>(_standards)         //L6
            .ApplyStandards<StandardizeCategoriesMislabled>(_standards)     // Mislabled cats      //L7

            // clean up fields
            .ApplyStandards<StandardizeFamilyFields>(_standards)            // clean up codes and descriptions      // L9

            // Standardizing Conceptual and Hardware prior to third row creation
            .SetFingerprint()                                               //L10
            .HandleConflictingRecords()                     // remove duplicate                     //L11

            // -----------------------------------------------------------
            // CREATE ROWS

            .AppendFabricatedRecords<FabricateBodyPep>(_fab)                // create body pep          //L14
            .AppendFabricatedRecords<FabricateCombined>(_fab)               // create overall          //L14
            .AppendFabricatedRecords<FabricateReframings>(_fab, () => FabricateReframings.ForVehicle(Vehicle))              // create ReFraming                     //L13

            // -----------------------------------------------------------
            // Specialty Strip vehicle (if applicable)

            .RemoveNonSpecialtyRecords(Vehicle)                             // Specialty Vehicle    //L15
            .SetFingerprint()                                               //L17

            // -----------------------------------------------------------
            // THIRD ROW

            // Order: Body,Pep,BodyPep,Entity,Paint,Powertrain
            .AppendFabricatedRecords<FabricateSummaryBody>(_fab)
            .AppendFabricatedRecords<FabricateSummaryPep>(_fab)
            .AppendFabricatedRecords<FabricateSummaryBodyPep>(_fab)
            .AppendFabricatedRecords<FabricateSummaryEntity>(_fab)
            .AppendFabricatedRecords<FabricateSummaryPaint>(_fab)
            .AppendFabricatedRecords<FabricateSummaryPowertrain>(_fab)

            .AppendFabricatedRecords<FabricateCustomTotalRows>(_fab)

            .SetFingerprintIfMissing()
            .RemoveDuplicates()

            .AppendFabricatedRecords<FabricateFamilySegmentTotals>(_fab)

            .ApplyStandards<StandardizeFamilySegmentIndex>(_standards)
            .ApplyStandards<PerformCalculations>(_standards)
            .ApplyStandards<StandardizeRefraimingOptions>(_standards)
            .ApplyStandards<StandardizeSortBroker>(_standards)
            .ApplyStandards<StandardizeCustomColors>(_standards)

            .RemoveCategoryDescriptions()
            .ToArray();
    }

    public virtual async Task CompileAndSaveValteFens(CancellationToken cancellationToken = default)
    {
        // IEnumerable<ValteFenRecord> ValteFenRecords is added in ReadValteFensFromFile
        var files = Directory.GetFiles(ValteFenDirectory, FileFilter);
        log.Information("{cnt} files found at {ValteFenDirectory} {search}", files.Length, ValteFenDirectory, FileFilter);

        // Reading happens before the try below, so an exception from a file propagates without the
        // finally block saving Progress.
        foreach (var file in files)
        {
            ReadValteFensFromFile(file);
        }
        log.Information("{cnt} records extracted", ValteFenRecords.Count());

        // Any exception from compiling or saving passes through the catches below, which set
        // Progress.Imported to false and rethrow; the finally block then saves Progress in every
        // case.
        try
        {
            Compile();

            try
            {
                // Save to DB
                if (ValteFenRecords.Count > 0)
                {
                    log.Verbose("Saving ValteFens to Db");
                    await db.SaveValteFens(Vehicle, ValteFenRecords.ToArray(), cancellationToken).ConfigureAwait(false);
                    await db.SaveValteFenCustomMappings(Vehicle.DealerID, Journal.ValteFenTotalRecords, cancellationToken).ConfigureAwait(false);
                    await db.SaveIYSTLastSeen(store.GetIystForVehicle(Vehicle.VehicleName));

                    // The {0} and {1} placeholders become database parameters when
                    // ExecuteSqlRawAsync receives the dealer ID and vehicle name; the values are
                    // not spliced into the SQL text.
                    var sql = "INSERT INTO Precision_App_Config.dbo.Table_Sync(TableName, LastUpdatedDate, DealerID, VehicleName) " +
                        "VALUES ('ValteFen_Detail', GETDATE(), {0}, {1})";

                    await db.Database.ExecuteSqlRawAsync(sql, Vehicle.DealerID, Vehicle.VehicleName);

                    // Set only after every write above has completed; the catch below clears it on
                    // any save failure.
                    Progress.CompiledOn = DateTime.Now;
                }
            }
            catch (Exception ex)
            {
                Progress.Message = "Save to db failed. " + ex.Message;
                Progress.Imported = false;
                Progress.CompiledOn = null;
                throw;
            }
        }
        catch (InvalidOperationException ex)
        {
            // InvalidOperationException is logged at the fatal level, while other exceptions fall
            // to the error-level handler below.
            log.Fatal(ex, "Dumb Developer! {ex}", ex.Message);
            Progress.Message = "Compile ValteFens failed. " + ex.Message;
            Progress.Imported = false;
            throw;
        }
        catch (Exception ex)
        {
            log.Error(ex, "Compile ValteFens failed");
            Progress.Message = "Compile ValteFens failed. " + ex.Message;
            Progress.Imported = false;
            throw;
        }
        finally
        {
            //update progress
            await db.SaveProgress(Progress, cancellationToken);
            log.Warning($"All Done w/ {Vehicle.DealerName}({Vehicle.DealerCode})");
        }
    }

    public void Compile()
    {
        // Compiling an empty list leaves the records empty and marks progress as not imported
        // without throwing. CompileAndSaveValteFens then skips the save.
        if (ValteFenRecords.Count == 0)
        {
            Progress.Message = "Compile Failed. There are no records to compile";
            Progress.Imported = false;

            return;
        }

        var fromFile = ValteFenRecords.ToArray();

        // Each record is compiled from a shallow `with` copy. This is because standardizers modify
        // records in place, and the untouched array `fromFile` is still needed for the specialty pass
        // below.
        ValteFenRecords = CompileValteFens(fromFile.Select(x => x with { }).ToArray()).ToList();

        // Validates only the compiled main records, before the specialty records are appended.
        DataIntegrity.Validate(this, Vehicle);

        // Specialty passes start again from the raw file records, not from the compiled main
        // output.
        var specialtyRecords = CompileSpecialtyLines(fromFile);

        // Specialty records follow the main records, one full compiled set for each specialty
        // config.
        ValteFenRecords.AddRange(specialtyRecords);
    }

    public IReadOnlyList<ValteFenRecord> CompileSpecialtyLines(ValteFenRecord[] valteFensFromFile)
    {
        List<ValteFenRecord> results = new();

        // When SpecialtyConfigs is null or empty, the result is an empty list and the journal is
        // not reset.
        if (Vehicle.SpecialtyConfigs?.Any() == true)
        {
            foreach (var specialty in Vehicle.SpecialtyConfigs)
            {
                // Log events written during this pass carry the specialty name as a property.
                using (LogContext.PushProperty("SpecialtyConfig", specialty.SpecialtyName))
                {
                    // Reset before each pass, because CompileValteFens reruns the whole
                    // standardizer sequence that the journal already marked complete on the
                    // previous run.
                    Journal.ResetJournalRunOrder();

                    // Each pass takes fresh shallow copies of the raw records with only
                    // VehicleName switched to the specialty's name; for example, two configs over
                    // 500 raw records compile 500 copies each, adding 1,000 records before
                    // compilation changes the counts.
                    ValteFenRecord[] containers = valteFensFromFile.Select(x => x with
                    {
                        VehicleName = specialty.SpecialtyVehicleName
                    }).ToArray();

                    containers = CompileValteFens(containers);

                    results.AddRange(containers);
                }
            }
        }

        return results;
    }

    public void ReadValteFensFromFile(string file)
    {
        RawHtmlReader reader = new RawHtmlReader(Vehicle, file);

        // A MalformedHtmlFileException is recorded in Progress.Message and swallowed, so that file
        // adds no records and the remaining files are still read; any other exception is logged
        // and rethrown.
        try
        {
            // The reader's flag is on only when this logger has Verbose enabled.
            var turns = reader.LoadValteFensFromFile(log.IsEnabled(Serilog.Events.LogEventLevel.Verbose));
            ValteFenRecords.AddRange(turns);
        }
        catch (Reader.MalformedHtmlFileException ex)
        {
            // The reader takes the period from the file name's third part.
            if (reader.Period == "Previous")
            {
                Progress.Message = "Malformed Pre Report: " + ex.Message;
            }
            else
            {
                Progress.Message = "Malformed Cur Report: " + ex.Message;
            }
        }
        catch (Exception ex)
        {
            Progress.Message = ex.Message;
            log.Error(ex, "Error reading " + file);
            throw;
        }

        // Runs even after a swallowed malformed-file error, storing ReportInfo whenever the reader
        // holds one; a period other than Current or Previous stores nothing.
        if (reader.Period == "Current" && reader.ReportInfo is not null)
        {
            // Stored as a JSON string, and a later Current file replaces an earlier one's info.
            Progress.CurReportInfo = JsonConvert.SerializeObject(reader.ReportInfo);
        }
        else if (reader.Period == "Previous" && reader.ReportInfo is not null)
        {
            Progress.PreReportInfo = JsonConvert.SerializeObject(reader.ReportInfo);
        }
    }
}
