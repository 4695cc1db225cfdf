using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using ValteFen.Compiler.Data;

namespace Posh.Data;

/// <summary>
/// The app's local SQLite database: the stored dealers' vehicles, specialty configs and custom
/// colours, and the compiled ValteFen rows, family totals, progress and VIN rows the exports read.
/// </summary>
public class PoshDbContext : DbContext
{
	public static string DbName = "Posh.db";

	public DbSet<DealerVehicle> DealerVehicles { get; set; } = null!;
	public DbSet<SpecialtyConfig> SpecialtyConfigs { get; set; } = null!;
	public DbSet<CustomColor> CustomColors { get; set; } = null!;
	public DbSet<ValteFenProgress> ValteFenProgress { get; set; } = null!;
	public DbSet<ValteFenDetail> ValteFenDetails { get; set; } = null!;
	public DbSet<ValteFen_FamilySegmentTotal> FamilyTotals { get; set; } = null!;
	public DbSet<VINDetailRecord> VinDetails { get; set; } = null!;

	public PoshDbContext(DbContextOptions options)
		: base(options)
	{ }

	/// <summary>
	/// The migrations are written without a model snapshot, and DemoDb's hold only its own
	/// tables, so EF's check for model changes without a migration is not applied.
	/// </summary>
	protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
	{
		optionsBuilder.ConfigureWarnings(w => w.Ignore(RelationalEventId.PendingModelChangesWarning));
	}

	protected override void OnModelCreating(ModelBuilder modelBuilder)
	{
		// Rows that are only added and deleted get a generated ID.
		foreach (var type in new[] { typeof(DealerVehicle), typeof(SpecialtyConfig), typeof(ValteFenDetail), typeof(ValteFen_FamilySegmentTotal) })
		{
			modelBuilder.Entity(type).Property<int>("ID");
			modelBuilder.Entity(type).HasKey("ID");
		}

		modelBuilder.Entity<DealerVehicle>().ToTable("vwDealerVehicles");
		modelBuilder.Entity<CustomColor>().HasKey(x => x.ColorCode);
		modelBuilder.Entity<ValteFenProgress>(e =>
		{
			e.HasKey(x => new { x.DealerID, x.VehicleName });
			e.ToTable("ValteFen_Progress");
		});
		modelBuilder.Entity<ValteFenDetail>().ToTable("vwPosh_ValteFen_Detail");
		modelBuilder.Entity<ValteFen_FamilySegmentTotal>().ToTable("vwPosh_ValteFen_Family_Total");
		modelBuilder.Entity<VINDetailRecord>().ToTable("vwPosh_Vin_Detail");
	}
}
