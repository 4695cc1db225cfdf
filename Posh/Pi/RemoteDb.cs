/*
 * An Entity Framework Core context over Precision_App_Config that binds read-only entities to
 * tables, views and raw SQL and serves lookups for IVinDataStore. OnModelCreating builds on the
 * base model first and then maps each entity to its source. The loaders read with no tracking.
 * GetVehicles takes a dealer ID from the impersonation query, then attaches specialty
 * configurations to that dealer's vehicles. ConfigureStandardVehicleNames pushes the vehicle name
 * mappings into VehicleNameFormatter.
 */
using ValteFen.Compiler.Data;
using DealerVehicle = ValteFen.Compiler.Data.DealerVehicle;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Posh.Data;
using Posh.Pi.Models;
using Precision;
using Precision.Common.Data;
using Precision.ValteFen.Shared;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Posh.Pi;

public class RemoteDb : LocalDbContext, IVinDataStore
{
	/// <summary>
	/// Private, so outside code reaches impersonations only through GetImpersonateDealers and
	/// GetVehicles.
	/// </summary>
	private DbSet<Impersonation> Impersonations { get; set; }
	public DbSet<VinTemplate> VinTemplates { get; set; }
	public DbSet<VinTemplateCodeMapping> VinTemplateCodeMappings { get; set; }
	public DbSet<VehicleName> VehicleNames { get; set; }
	public DbSet<CustomColor> CustomColors { get; set; }
	public DbSet<vwValteFenExport> ValteFenExports { get; set; }
	public DbSet<PowertrainGrouping> PowertrainGroupings { get; set; }
	public DbSet<SpecialtyConfig> SpecialtyConfigs { get; set; }
	public DbSet<DealerVehicle> Vehicles { get; set; }

	public RemoteDb(DbContextOptions<LocalDbContext> options) : base(options)
	{ }

	protected override void OnModelCreating(ModelBuilder modelBuilder)
	{
		base.OnModelCreating(modelBuilder);

		// Keyless entity types are never tracked or saved; every mapping below is keyless except
		// CustomColor.
		modelBuilder.Entity<VehicleName>(entity =>
		{
			entity.ToTable("Vehicle_Name");
			entity.HasNoKey();
		});

		modelBuilder.Entity<RawVehicle>(entity =>
		{
			// ToSqlQuery runs queries on this entity over the given SELECT, and the three-part
			// name reaches Precision_App_Config whatever database the connection opens.
			entity.ToSqlQuery("SELECT * FROM Precision_App_Config.dbo.Vehicle");
			entity.HasNoKey();
		});
		modelBuilder.Entity<VinTemplate>(entity =>
		{
			entity.ToSqlQuery("SELECT * FROM Precision_App_Config.dbo.VIN_Template");

			entity.HasNoKey();
		});
		modelBuilder.Entity<VinTemplateCodeMapping>(entity =>
		{
			entity.ToSqlQuery("SELECT * FROM Precision_App_Config.dbo.VIN_Template_Code_Mapping");
			entity.HasNoKey();
		});
		modelBuilder.Entity<PowertrainGrouping>(entity =>
		{
			entity.ToSqlQuery("SELECT * FROM [Precision_App_Config].[dbo].[ValteFen_PTGrouping_Lookup]");

			entity.HasNoKey();
		});
		modelBuilder.Entity<SpecialtyConfig>(entity =>
		{
			entity.ToSqlQuery("SELECT * FROM [Precision_App_Config].[dbo].[Vehicle_Specialty]");

			entity.HasNoKey();
		});


		modelBuilder.Entity<Impersonation>(entity =>
		{
			entity.HasNoKey();

			// Returns every active code row of one dealer that has exactly two active codes, plus
			// one Canadian row whose code starts with A; UNION drops duplicate rows. The inner
			// subquery names the view without a database prefix, so it resolves in the
			// connection's current database.
			entity.ToSqlQuery(@"
                    SELECT DealerID, DealerCode, DivisionCode 
                    FROM Precision_App_Config.dbo.vwActiveDealerCodes 
                    WHERE DealerID = (Select TOP 1 DealerID FROM vwActiveDealerCodes GROUP BY DealerID HAVING Count(*) = 2)
                    UNION 
                    SELECT TOP 1 DealerID, DealerCode, DivisionCode 
                    FROM Precision_App_Config.dbo.vwActiveDealerCodes 
                    WHERE Country = 'CANADA' AND DealerCode like 'A%'");
		});

		modelBuilder.Entity<CustomColor>(x =>
		{
			x.ToTable("vwPosh_CustomColors");
			// ColorCode is the key, so rows with the same code are one entity to the change
			// tracker.
			x.HasKey(k => k.ColorCode);
		});

		modelBuilder.Entity<vwValteFenExport>(x =>
		{
			x.ToView("vwValteFenExport").HasNoKey();

			// InventoryMix is dealer volume plus in-transit, with nulls counted as 0, divided by
			// the family total and rounded to two places. For example, (30 + 10) / 200 gives 0.20,
			// and with a TargetMix of 0.25, Var2Target is -0.05. Only current summary F-150 entity
			// rows in four category codes are kept.
			x.ToSqlQuery(@"WITH cte AS (
	SELECT 
    d.[DealerCode]
	,d.VehicleName
    ,[CategoryCode]
	,CAST(ROUND((COALESCE(DealerInventoryVolume,0) + COALESCE(DealerInventoryInTransit,0)) / CAST(t.DealerInventoryTotal AS DECIMAL),2) AS DECIMAL(3,2)) InventoryMix
    ,ROUND([TargetMix],2) AS TargetMix
	,ROUND(MarketArea_Heat,2) AS MarketAreaHeat
  FROM Precision_App_Config.dbo.vwPosh_ValteFen_Detail d
  JOIN Precision_App_Config.dbo.vwPosh_ValteFen_Family_Total t ON d.DealerID = t.DealerID AND d.FamilySegmentTotalIndex = t.SegmentTotalID AND d.VehicleName = t.VehicleName AND d.Period = t.Period
  WHERE d.VehicleName = 'F-150' AND CategoryCode IN ('W2L.P/G|H', 'W3L.P/G|L','W3K.P/G|F','W2K.P/G|G')
	  AND DataFormatLevel = 'Summary'
	  AND d.Period = 'Current'
	  AND Category = 'Entity'
)
SELECT
	[DealerName]
    ,d.[DealerCode]
    ,d.[CategoryCode]
    ,d.[InventoryMix]
    ,d.[TargetMix]
    ,d.[MarketAreaHeat]
	,(InventoryMix - TargetMix) AS Var2Target
  FROM cte d
  JOIN vwDealerVehicles dc ON d.DealerCode = dc.DealerCode AND d.VehicleName = dc.Name
  ORDER BY DealerName, CategoryCode").ToView("vwSalesResearch");
		});
	}

	#region **** IDataLookupService ****

	/// <summary>
	/// Runs the impersonation SQL above and returns all of its rows.
	/// </summary>
	public Task<Impersonation[]> GetImpersonateDealers() => Impersonations.ToArrayAsync();

	public DealerVehicle[] GetVehicles()
	{
		// FirstOrDefault gives null when the query has no rows, and reading DealerID then throws.
		// Which row comes first is left to the database.
		var dealerID = Impersonations.FirstOrDefault().DealerID;
		// FromSqlInterpolated sends dealerID as a parameter, not as text; AsNoTracking leaves the
		// vehicles detached.
		var vehicles = DealerVehicles.FromSqlInterpolated($"SELECT * FROM Precision_App_Config.dbo.vwDealerVehicles WHERE DealerID = {dealerID}").AsNoTracking().ToArray();
		// All specialty rows load in one query and are grouped in memory by vehicle name, so
		// matching vehicles needs no further round trips.
		var specialties =
			VehicleSpecialties.FromSqlRaw("SELECT * FROM Precision_App_Config.dbo.Vehicle_Specialty")
			.AsNoTracking()
			.ToArray()
			.GroupBy(x => x.VehicleName)
			.Select(x => new { VehicleName = x.Key, Config = x.ToArray() })
			.ToArray();

		// A vehicle with no matching group gets an empty array, never null; names match with
		// ordinal, case-sensitive ==.
		foreach (var v in vehicles)
			v.SpecialtyConfigs = specialties.FirstOrDefault(x => x.VehicleName == v.VehicleName)?.Config ?? Array.Empty<VehicleSpecialtyConfig>();

		return vehicles;
	}

	public async Task ConfigureStandardVehicleNames()
	{
		// Each row maps ReportVehicleName to [StandardVehicleName, ClientVehicleName]. The
		// Dictionary constructor throws if two rows share a report name or one is null.
		var uniqueFormats = new Dictionary<string, string[]>(await VehicleNames.AsNoTracking().Select(x => new KeyValuePair<string, string[]>(x.ReportVehicleName, new[] { x.StandardVehicleName, x.ClientVehicleName })).ToArrayAsync());
		VehicleNameFormatter.SetStandardFormats(uniqueFormats);
	}

	/// <summary>
	/// Each loader reads its whole source untracked in one round trip.
	/// </summary>
	public async Task<VinTemplate[]> LoadVinTemplatesAsync()
	{
		return await VinTemplates.AsNoTracking().ToArrayAsync();
	}

	public async Task<VinTemplateCodeMapping[]> LoadVinTemplateCodeMappingsAsync()
	{
		return await VinTemplateCodeMappings.AsNoTracking().ToArrayAsync();
	}

	public async Task<PowertrainGrouping[]> LoadPowertrainGroupingsAsync()
	{
		return await PowertrainGroupings.AsNoTracking().ToArrayAsync();
	}


	/// <summary>
	/// Explicit implementation, reachable only through IVinDataStore; it completes at once with an
	/// empty array.
	/// </summary>
	Task<VinTemplateIgnore[]> IVinDataStore.LoadVinTemplateIgnoreAsync()
	{
		return Task.FromResult(Array.Empty<VinTemplateIgnore>());
	}


	#endregion
}
