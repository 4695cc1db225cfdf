/*
 * Creates, in one raw SQL step, the seven tables of the local SQLite database that PoshDbContext
 * maps its entities to. Table names must match the context's ToTable calls, and column names must
 * match the entity property names or their Column attributes, since EF reads and writes by those
 * names. Nullability follows the C# types: value-type properties such as DealerID, Year and the
 * flags are NOT NULL, while nullable shorts and decimals are NULL.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace Posh.Data.Migrations;

/// <summary>
/// The local schema of <see cref="PoshDbContext"/>: the tables the compilers delete from and
/// insert into, under the names their SQL and the exports use.
/// </summary>
[DbContext(typeof(PoshDbContext))]
[Migration("20261214000000_InitialPoshSchema")]
public class InitialPoshSchema : Migration
{
	/// <summary>
	/// Runs when the migration is applied. The schema is plain SQL rather than the migration
	/// builder's table operations, so a new or renamed entity property needs a matching column in
	/// this schema.
	/// </summary>
	protected override void Up(MigrationBuilder migrationBuilder)
	{
		// The INTEGER PRIMARY KEY AUTOINCREMENT columns hold the shadow ID key that
		// OnModelCreating gives DealerVehicle, SpecialtyConfig, ValteFenDetail and the family
		// totals, as well as VINDetailRecord's own ID. SQLite fills them on insert, so rows are
		// added without setting one. CustomColors is keyed by ColorCode and ValteFen_Progress by
		// the pair DealerID and VehicleName, matching the context's keys, so a second progress row
		// for the same dealer and vehicle is rejected. Decimal properties such as TargetMix, the
		// mixes and the heats sit in TEXT columns, which is how EF Core's SQLite provider stores
		// decimals, and booleans are INTEGER 0 or 1. The vwDealerVehicles column Name holds
		// DealerVehicle.VehicleName through its Column attribute.
		migrationBuilder.Sql(@"
			CREATE TABLE CustomColors (
			    ColorCode TEXT NOT NULL CONSTRAINT PK_CustomColors PRIMARY KEY,
			    HTMLColor TEXT NULL
			);

			CREATE TABLE SpecialtyConfigs (
			    ID INTEGER NOT NULL CONSTRAINT PK_SpecialtyConfigs PRIMARY KEY AUTOINCREMENT,
			    VehicleName TEXT NULL,
			    SpecialtyName TEXT NULL,
			    Category TEXT NULL,
			    CategoryCodes TEXT NULL
			);

			CREATE TABLE ValteFen_Progress (
			    DealerID INTEGER NOT NULL,
			    VehicleName TEXT NOT NULL,
			    DealerCode TEXT NULL,
			    UpdatedOn TEXT NOT NULL,
			    CompiledOn TEXT NULL,
			    Imported INTEGER NOT NULL,
			    Message TEXT NULL,
			    CurReportInfo TEXT NULL,
			    PreReportInfo TEXT NULL,
			    CONSTRAINT PK_ValteFen_Progress PRIMARY KEY (DealerID, VehicleName)
			);

			CREATE TABLE vwDealerVehicles (
			    ID INTEGER NOT NULL CONSTRAINT PK_vwDealerVehicles PRIMARY KEY AUTOINCREMENT,
			    DealerID INTEGER NOT NULL,
			    DealerCode TEXT NULL,
			    DealerName TEXT NULL,
			    Country TEXT NULL,
			    RegionCode TEXT NULL,
			    DivisionCode TEXT NULL,
			    ModelLineId TEXT NULL,
			    Name TEXT NULL,
			    VehicleKey TEXT NULL,
			    Year INTEGER NOT NULL,
			    HasEntity INTEGER NOT NULL,
			    IsIR INTEGER NOT NULL,
			    IsOTD INTEGER NOT NULL
			);

			CREATE TABLE vwPosh_ValteFen_Detail (
			    ID INTEGER NOT NULL CONSTRAINT PK_vwPosh_ValteFen_Detail PRIMARY KEY AUTOINCREMENT,
			    HashKey TEXT NULL,
			    DealerID INTEGER NOT NULL,
			    DealerCode TEXT NULL,
			    VehicleName TEXT NULL,
			    Family TEXT NULL,
			    FamilySegment TEXT NULL,
			    FamilySegmentTotalIndex INTEGER NOT NULL,
			    Period TEXT NULL,
			    Category TEXT NULL,
			    DataFormatLevel TEXT NULL,
			    CategoryCode TEXT NULL,
			    CategoryDescription TEXT NULL,
			    SubCategory TEXT NULL,
			    SubCategoryCode TEXT NULL,
			    SubCategoryDescription TEXT NULL,
			    DuplicateKey TEXT NULL,
			    ExistsInPeriods INTEGER NOT NULL,
			    CustomSort TEXT NULL,
			    CustomRowColor TEXT NULL,
			    TargetMix TEXT NULL,
			    DealerSalesAvgDOL INTEGER NULL,
			    DealerSalesTotal INTEGER NULL,
			    DealerSalesMix TEXT NULL,
			    DealerInventoryAvgDOL INTEGER NULL,
			    DealerInventoryVolume INTEGER NULL,
			    DealerInventoryInTransit INTEGER NULL,
			    DealerInventoryMix TEXT NULL,
			    MarketAreaSalesAvgDOL INTEGER NULL,
			    MarketAreaSalesTotal INTEGER NULL,
			    MarketAreaSalesMix TEXT NULL,
			    MarketAreaInventoryAvgDOL INTEGER NULL,
			    MarketAreaInventoryVolume INTEGER NULL,
			    MarketAreaInventoryInTransit INTEGER NULL,
			    MarketAreaInventoryTotal INTEGER NULL,
			    MarketAreaInventoryMix TEXT NULL,
			    MarketArea_Heat TEXT NULL,
			    RegionSalesAvgDOL INTEGER NULL,
			    RegionSalesTotal INTEGER NULL,
			    RegionSalesMix TEXT NULL,
			    RegionInventoryAvgDOL INTEGER NULL,
			    RegionInventoryVolume INTEGER NULL,
			    RegionInventoryInTransit INTEGER NULL,
			    RegionInventoryTotal INTEGER NULL,
			    RegionInventoryMix TEXT NULL,
			    Region_Heat TEXT NULL,
			    Attributes TEXT NULL
			);

			CREATE TABLE vwPosh_ValteFen_Family_Total (
			    ID INTEGER NOT NULL CONSTRAINT PK_vwPosh_ValteFen_Family_Total PRIMARY KEY AUTOINCREMENT,
			    DealerID INTEGER NOT NULL,
			    VehicleName TEXT NULL,
			    FamilySegment TEXT NULL,
			    SegmentTotalID INTEGER NOT NULL,
			    DealerInventoryTotal INTEGER NOT NULL,
			    DealerSalesTotal INTEGER NOT NULL,
			    MarketInventoryTotal INTEGER NULL,
			    MarketSalesTotal INTEGER NULL,
			    RegionInventoryTotal INTEGER NULL,
			    RegionSalesTotal INTEGER NULL,
			    Period TEXT NULL
			);

			CREATE TABLE vwPosh_Vin_Detail (
			    ID INTEGER NOT NULL CONSTRAINT PK_vwPosh_Vin_Detail PRIMARY KEY AUTOINCREMENT,
			    DealerID INTEGER NOT NULL,
			    Vehicle TEXT NOT NULL,
			    DealerCode TEXT NULL,
			    Available TEXT NULL,
			    CreatedDateTime date NOT NULL,
			    VIN TEXT NULL,
			    ModelYear INTEGER NOT NULL,
			    OrderType TEXT NULL,
			    OrderNumber TEXT NULL,
			    CatalogCode TEXT NULL,
			    Status TEXT NULL,
			    CTP TEXT NULL,
			    DaysOnLot TEXT NULL,
			    Body TEXT NULL,
			    EquipmentGroup TEXT NULL,
			    Engine TEXT NULL,
			    Trans TEXT NULL,
			    Paint TEXT NULL,
			    TuTone TEXT NULL,
			    Trim TEXT NULL,
			    Wheelbase TEXT NULL,
			    Tow TEXT NULL,
			    Wheels TEXT NULL,
			    Axle TEXT NULL,
			    Tires TEXT NULL,
			    Emission TEXT NULL,
			    DaysAgoSold INTEGER NULL,
			    AllocationWeek INTEGER NULL,
			    ScheduledDate date NULL,
			    ProductionDate date NULL,
			    ShipDate date NULL,
			    ArrivalDate date NULL,
			    SoldDate date NULL,
			    PriorDealer TEXT NULL,
			    Trade TEXT NULL,
			    OrderSource TEXT NULL,
			    Roof TEXT NULL,
			    Navigation TEXT NULL,
			    Option1 TEXT NULL,
			    Option2 TEXT NULL,
			    Option3 TEXT NULL,
			    Package1 TEXT NULL,
			    Package2 TEXT NULL,
			    Package3 TEXT NULL,
			    Extra TEXT NULL,
			    Powertrain TEXT NULL,
			    Paint2 TEXT NULL
			);
			");
	}
}
