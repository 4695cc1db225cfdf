/*
 * Gives each test its own SQLite database file in the temp directory, with empty configuration
 * tables created when the object is constructed. It also hands out EF Core options that point a
 * LocalDbContext at that file through UseRemoteDbStandIn. Tests add rows with Execute, which opens
 * a new connection for each call. Dispose clears the connection pools and then deletes the file.
 */
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using RemoteDbStandIn;
using ValteFen.Compiler.Data;

namespace Posh.Tests;

/// <summary>
/// A SQLite file standing in for Precision_App_Config, with the configuration tables that the
/// program reads; each test puts its own rows in.
/// </summary>
public sealed class RemoteDbStandInFile : IDisposable
{
    /// <summary>
    /// A new GUID in "N" format (32 hex digits, no hyphens) for each instance keeps test classes
    /// from sharing one file. The file is created when the constructor's first connection opens it,
    /// since a plain Data Source connection string opens SQLite for read, write and create.
    /// </summary>
    public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), $"remote-{Guid.NewGuid():N}.db");

    /// <summary>
    /// Evaluated on each access instead of stored, so every read builds fresh options aimed at this
    /// instance's Path.
    /// </summary>
    public DbContextOptions<LocalDbContext> Options =>
        (DbContextOptions<LocalDbContext>)new DbContextOptionsBuilder<LocalDbContext>().UseRemoteDbStandIn(Path).Options;

    public RemoteDbStandInFile()
    {
        // Every column is TEXT or INTEGER. LastSeenInValteFens has a default, so an INSERT that
        // lists only the other columns still meets NOT NULL, as the compile test's
        // Replacement_IYST insert does.
        Execute(@"
CREATE TABLE vwInventory_Reframing_Entry (VehicleName TEXT, RegionCode TEXT, ShortCode TEXT, Body TEXT, Pep TEXT, Build TEXT, Weights TEXT);
CREATE TABLE ValteFen_Replacement_IYST (Vehicle TEXT, OldValue TEXT, NewValue TEXT, ConcepCode TEXT, LastSeenInValteFens TEXT NOT NULL DEFAULT '2000-01-01');
CREATE TABLE ValteFen_CodesToExcludeFromBodySummary (BodyCode TEXT, RegionCode TEXT, Description TEXT);
CREATE TABLE ValteFen_Replacement_OptionsToDelete (Id INTEGER, Vehicle TEXT, OptionToDelete TEXT, DeleteForPepOrBC TEXT);
CREATE TABLE ValteFen_CustomOrderGuide (Vehicle TEXT, Country TEXT, Col1Code TEXT, Col2Code TEXT, Sort TEXT, HTMLColor TEXT);
CREATE TABLE ValteFen_Replacement_Category (OldCategoryName TEXT, NewCategoryName TEXT);
CREATE TABLE ValteFen_Category_Sort (Category TEXT, DetailSort TEXT, SummarySort TEXT);
CREATE TABLE ValteFen_CustomTotals_Configuration (ConfigID INTEGER, VehicleName TEXT, FamilyTitle TEXT, RowDescription TEXT, RowSort INTEGER, SearchCategories TEXT, SearchCategoryCodes TEXT, SearchSubCategoryCodes TEXT);
CREATE TABLE vwDealerVehicles (DealerID INTEGER, DealerCode TEXT, DealerName TEXT, Country TEXT, RegionCode TEXT, Name TEXT, VehicleKey TEXT, HasEntity INTEGER, IsOTD INTEGER, IsIR INTEGER, Brand TEXT);
CREATE TABLE Vehicle_Specialty (VehicleName TEXT, SpecialtyName TEXT, Category TEXT, CategoryCodes TEXT);
CREATE TABLE vwActiveDealerCodes (DealerID INTEGER, DealerCode TEXT, DivisionCode TEXT, Country TEXT);
CREATE TABLE Vehicle_Name (ReportVehicleName TEXT, StandardVehicleName TEXT, ClientVehicleName TEXT);
CREATE TABLE VIN_Template (VehicleName TEXT, VinFileColumnName TEXT, VinTableColumnName TEXT);
CREATE TABLE VIN_Template_Code_Mapping (VehicleName TEXT, ColumnName TEXT, ConcepCode TEXT, NewCode TEXT);
CREATE TABLE ValteFen_PTGrouping_Lookup (Vehicle TEXT, BodyCode TEXT, PepCode TEXT, PTGrouping TEXT);
CREATE TABLE vwPosh_CustomColors (ColorCode TEXT, HTMLColor TEXT);");
    }

    /// <summary>
    /// Opens and closes its own connection each time, so rows can be seeded at any point before the
    /// options are used. One call may hold several semicolon-separated statements, as the
    /// constructor's script does.
    /// </summary>
    public void Execute(string sql)
    {
        using var connection = new SqliteConnection($"Data Source={Path}");
        connection.Open();
        using var command = connection.CreateCommand();
        command.CommandText = sql;
        command.ExecuteNonQuery();
    }

    public void Dispose()
    {
        // Pooled connections can keep the file open, so clearing the pools first lets File.Delete
        // remove a file that would otherwise still be held.
        SqliteConnection.ClearAllPools();
        File.Delete(Path);
    }
}
