/*
 * Compiles records read from files for each of a dealer's vehicles and replaces that vehicle's
 * stored results in the local database. Run loads the vehicles, then for each one opens a DI
 * scope, sets the scoped vehicle and log context, resolves a compiler from that scope and runs it,
 * carrying on past a failed vehicle. CompileAndSaveValteFens reads the files, stops with a failed
 * progress message when nothing was read, and compiles. Then, in one transaction, it deletes old
 * rows, bulk-inserts the new records and family totals, and adds a progress row. Errors mark
 * Progress failed, show a dialog and are rethrown.
 */
using EFCore.BulkExtensions;
using ValteFen.Compiler.Data;
using ValteFen.Compiler.Fabrication;
using ValteFen.Compiler.Standardizations;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Posh;
using Posh.Notifications;
using Posh.Pi;
using Posh.Pi.Converters;
using Serilog;
using Serilog.Context;
using System.IO;


namespace ValteFen.Compiler;

public class SalesValteFenCompiler : ValteFenCompiler
{
    public static async Task Run(string dealerCode,IServiceScopeFactory scopeFactory)
    {
        DealerVehicle[] vehicles;
        // The vehicle list is read up front, and this context is disposed before any compiling
        // starts.
        using (var localDb = new DemoDb(false))
        {
            vehicles = localDb.GetDealerVehiclesForCompiler(dealerCode);
        }

        foreach (var vehicle in vehicles)
        {
            try
            {
                using var scope = scopeFactory.CreateScope();
                using (LogContext.PushProperty("Dealer", vehicle.DealerName+"("+vehicle.DealerCode+")"))
                using (LogContext.PushProperty("Vehicle", vehicle.VehicleName))
                {
                    // The vehicle is set on the scope before the compiler is resolved, because the
                    // compiler's constructor takes a DealerVehicle.
                    scope.UpdateScopedDealerVehicle(vehicle);
                    var processor = scope.ServiceProvider.GetRequiredService<SalesValteFenCompiler>();
                    
                    await processor.CompileAndSaveValteFens();

                }
            }
            catch (InvalidOperationException)
            {
                //Move on if could get there. dealer doesn't have this fasTurn setup. Probably shouldn't catch this way
            }
            catch (Exception e)
            {
                // Other failures are logged by message only and the loop moves on; an
                // InvalidOperationException skips the vehicle without logging.
                Log.Error("Error Running ValteFen {msg}", e.Message);
            }
        }
    }

    public SalesValteFenCompiler(
        StandardizationFactory standardsFactory,
        DbContextOptions<LocalDbContext> remoteDbOptions,
        FabricationFactory fabFactory,
        Journal journal,
        DealerVehicle vehicle,
        IConfiguration config,
        ConfigurationStoreFactory.ConfigurationStore store)
        : base(new RemoteDb(remoteDbOptions), standardsFactory, fabFactory, journal, vehicle, config, store)
    {
    }


    public override async Task CompileAndSaveValteFens(CancellationToken cancellationToken = default)
    {
        // Reading runs on the thread pool and fills ValteFenRecords before the count below is
        // checked.
        await Task.Run(ReadValteFensFromFile, cancellationToken);

        log.Information("{cnt} records extracted", ValteFenRecords.Count);

        try
        {
            // An empty read leaves the stored rows untouched and returns without throwing, with
            // progress marked not imported.
            if (ValteFenRecords.Count == 0)
            {
                Progress.Message = "Compile Failed. There are no records to compile";
                Progress.Imported = false;
                return;
            }
            await Task.Run(() => Compile(), cancellationToken);

            try
            {
                if (ValteFenRecords.Count > 0)
                {
                    log.Verbose("Saving ValteFens to Db for {dealer} {vehicle}", Vehicle.DealerCode,Vehicle.VehicleName);
                    using var db = new DemoDb(false);
                    // The deletes, inserts and progress row commit together, so a failed insert
                    // keeps the stored rows and progress.
                    await using var transaction = await db.Database.BeginTransactionAsync(cancellationToken);

                    // The "Vehicle|Specialty" pattern also removes the rows of the vehicle's
                    // specialties, e.g. "Sales|Chassis", but not those of "SalesUsed". The progress
                    // delete matches the name exactly.
                    var vehicleNamePattern = Vehicle.VehicleName + "|%";
                    FormattableString sql = $@"
                                DELETE FROM vwPosh_ValteFen_Detail WHERE DealerCode = {Vehicle.DealerCode} AND (VehicleName = {Vehicle.VehicleName} OR VehicleName like {vehicleNamePattern});
                                DELETE FROM vwPosh_ValteFen_Family_Total WHERE DealerID = {Vehicle.DealerID} AND (VehicleName = {Vehicle.VehicleName} OR VehicleName like {vehicleNamePattern});
                                DELETE FROM ValteFen_Progress WHERE DealerID = {Vehicle.DealerID} AND VehicleName = {Vehicle.VehicleName};      
                            ";
                    // The three deletes run as one batch on the open transaction, and the
                    // interpolated values are sent as parameters rather than spliced into the SQL
                    // text.
                    db.Database.ExecuteSqlInterpolated(sql);

                    var rows = ValteFenConverter.ConvertValteFens(ValteFenRecords.ToArray());
                    try
                    {
                        await db.BulkInsertAsync(rows, cancellationToken: cancellationToken);
                        await db.BulkInsertAsync(Journal.FamilyTotals, cancellationToken: cancellationToken);
                    }
                    catch (Exception ex)
                    {
                        // A failed bulk insert is logged and rolls the save back.
                        log.Error(ex, "BulkInsertAsync failed");
                        throw;
                    }

                    // SaveChangesAsync writes the tracked progress row; the bulk inserts above
                    // bypass change tracking and have already been sent.
                    var progress = ValteFenConverter.ConvertProgress(Progress);
                    db.ValteFenProgress.Add(progress);
                    

                    await db.SaveChangesAsync(cancellationToken);
                    await transaction.CommitAsync(cancellationToken);
                }
            }
            catch (Exception ex)
            {
                // After this handler rethrows, the outer handlers below catch the exception, show
                // a further dialog, and replace the progress message with the compile-failed text.
                ex.ShowNotificationDialog("Save to db failed.");
                Progress.Message = "Save to db failed. " + ex.Message;
                Progress.Imported = false;
                Progress.CompiledOn = null;
                throw;
            }
        }
        catch (InvalidOperationException ex)
        {
            //Store remote sql connection string bad.
            log.Fatal(ex, "Dumb Developer! {ex}", ex.Message);

            // Both outer handlers mark progress as not imported and rethrow to the caller; this
            // one has already logged at fatal level.
            ex.ShowNotificationDialog("Compile ValteFens failed.");
            Progress.Message = "Compile ValteFens failed. " + ex.Message;
            Progress.Imported = false;
            throw;
        }
        catch (Exception ex)
        {
            log.Error(ex, "Compile ValteFens failed");
            ex.ShowNotificationDialog("Compile ValteFens failed.");
            Progress.Message = "Compile ValteFens failed. " + ex.Message;
            Progress.Imported = false;

            throw;
        }
    }
    /// <summary>
    /// Reads each file in ValteFenDirectory that matches FileFilter, top level only, through the
    /// per-file overload; when nothing matches, the records stay empty.
    /// </summary>
    private void ReadValteFensFromFile()
    {
        var searchName = FileFilter;
        var files = Directory.GetFiles(ValteFenDirectory, searchName);
        log.Information("{cnt} files found at {directory} {search}", files.Length, ValteFenDirectory, searchName);
        foreach (var file in files)
        {
            ReadValteFensFromFile(file);
        }
    }
}
