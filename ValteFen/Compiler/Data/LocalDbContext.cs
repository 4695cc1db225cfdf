/*
 * Entity Framework Core context over the configuration database. OnModelCreating maps entities to
 * tables and views and gives the keyless lookups and composite keys. Each Save method first
 * removes the rows it replaces with ExecuteDeleteAsync, which runs at once as its own statement
 * and is not part of SaveChanges. It then adds the new rows, saves, and clears the change tracker,
 * so one context can be reused across dealers and vehicles.
 */
using Microsoft.EntityFrameworkCore;
using Precision.Common.Data;

namespace ValteFen.Compiler.Data
{
    /// <summary>
    /// Context over the shared configuration database (Precision_App_Config): the compiler's
    /// configuration tables are read with the SQL in ConfigurationStore, and the compiled rows,
    /// custom total mappings, IYST sightings and progress are written back.
    /// </summary>
    public class LocalDbContext : DbContext
    {
        /// <summary>
        /// This entity is mapped to "Table_Sync"; the DbSet name alone would not match the table.
        /// </summary>
        public DbSet<TableSync> TableSyncs { get; set; }
        public DbSet<InventoryReframing> InventoryReframings { get; set; }
        public DbSet<Replacement_IYST> Replacements_IYST { get; set; }
        public DbSet<CodesToExcludeFromBodySummary> ExcludeFromBodySummary { get; set; }
        public DbSet<Replacement_OptionsToDelete> Replacement_OptionsToDelete { get; set; }
        public DbSet<CustomOrderGuide> CustomOrderGuides { get; set; }
        public DbSet<Replacement_Category> Replacement_Categories { get; set; }
        public DbSet<ValteFenCategorySort> Categories { get; set; }
        public DbSet<CustomTotalsConfiguration> CustomTotalsConfigurations { get; set; }
        public DbSet<DealerVehicle> DealerVehicles { get; set; }
        public DbSet<VehicleSpecialtyConfig> VehicleSpecialties { get; set; }
        public DbSet<ValteFenRecord> ValteFens { get; set; }
        public DbSet<ValteFen_CustomTotalsMapping> CustomTotalsMappings { get; set; }
        public DbSet<ValteFenProgress> ValteFenProgress { get; set; }

        public LocalDbContext(DbContextOptions<LocalDbContext> options) : base(options)
        { }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.Entity<TableSync>().ToTable("Table_Sync");
            // Keyless entities can be queried but not inserted or updated through SaveChanges.
            // Replacement_IYST is changed only through ExecuteUpdateAsync for this reason.
            modelBuilder.Entity<InventoryReframing>().HasNoKey();
            modelBuilder.Entity<Replacement_IYST>().HasNoKey().ToTable("ValteFen_Replacement_IYST");
            modelBuilder.Entity<CustomOrderGuide>().HasNoKey().ToTable("ValteFen_CustomOrderGuide");
            modelBuilder.Entity<CustomTotalsConfiguration>().HasNoKey();
            modelBuilder.Entity<DealerVehicle>(e =>
            {
                // A view read without a key. SpecialtyConfigs is ignored, so EF does not look for
                // a column or relation behind it.
                e.HasNoKey().ToTable("vwDealerVehicles");
                e.Ignore(x => x.SpecialtyConfigs);
            });
            modelBuilder.Entity<VehicleSpecialtyConfig>().HasNoKey().ToTable("Vehicle_Specialty");
            modelBuilder.Entity<ValteFenRecord>(e =>
            {
                e.ToTable("ValteFen_Detail");
                // With this key, two records that share dealer, vehicle name, period and HashKey
                // cannot both be added in one SaveValteFens call.
                e.HasKey(x => new { x.DealerID, x.VehicleName, x.Period, x.HashKey });
            });
            modelBuilder.Entity<ValteFen_CustomTotalsMapping>()
                .HasKey(x => new { x.DealerID, x.VehicleName, x.Period, x.ParentHashKey, x.ChildHashKey });
            modelBuilder.Entity<ValteFenProgress>(e =>
            {
                // One progress row per dealer code and vehicle name, which SaveProgress keeps true
                // by deleting that pair before adding.
                e.HasKey(x => new { x.DealerCode, x.VehicleName });
                e.ToTable("ValteFen_Progress");
            });
        }

        public DealerVehicle[] LoadDealerVehicles()
        {
            // The database is named in the SQL itself, so the query does not depend on the
            // connection's default database. AsNoTracking keeps the rows out of the change
            // tracker.
            return DealerVehicles.FromSqlRaw("SELECT * FROM Precision_App_Config.dbo.vwDealerVehicles").AsNoTracking().ToArray();
        }

        /// <summary>
        /// Replaces the dealer's stored rows of this vehicle (and its specialty lines) with the
        /// compiled ones.
        /// </summary>
        public async Task SaveValteFens(DealerVehicle vehicle, ValteFenRecord[] records, CancellationToken cancellationToken = default)
        {
            // StartsWith also removes the vehicle's specialty lines. For vehicle "Truck", rows for
            // "Truck Special" are deleted too, so the records passed in must include them.
            await ValteFens.Where(x => x.DealerID == vehicle.DealerID && x.VehicleName.StartsWith(vehicle.VehicleName))
                .ExecuteDeleteAsync(cancellationToken);
            ValteFens.AddRange(records);
            await SaveChangesAsync(cancellationToken);
            // Clearing the tracker means saved entities do not linger; a later call adding rows
            // with the same keys would otherwise clash with them.
            ChangeTracker.Clear();
        }

        public async Task SaveValteFenCustomMappings(int dealerID, List<CustomTotalsValteFenRecord> totals, CancellationToken cancellationToken = default)
        {
            // Only vehicle names that appear in the new mappings are cleared. An empty totals list
            // deletes nothing and adds nothing.
            var mappings = totals.SelectMany(x => x.CreateCustomTotalMappings()).Distinct().ToArray();
            var vehicleNames = mappings.Select(x => x.VehicleName).Distinct().ToArray();
            await CustomTotalsMappings.Where(x => x.DealerID == dealerID && vehicleNames.Contains(x.VehicleName))
                .ExecuteDeleteAsync(cancellationToken);
            CustomTotalsMappings.AddRange(mappings);
            await SaveChangesAsync(cancellationToken);
            ChangeTracker.Clear();
        }

        /// <summary>
        /// Stores the day each replacement that the compile used was last seen.
        /// </summary>
        public async Task SaveIYSTLastSeen(Replacement_IYST[] replacements)
        {
            // Only replacements stamped with today's date are written. Each one is a separate
            // UPDATE that runs at once, and no SaveChanges or cancellation token is involved.
            foreach (var r in replacements.Where(x => x.LastSeenInValteFens == DateTime.Today))
            {
                await Replacements_IYST.Where(x => x.Vehicle == r.Vehicle && x.OldValue == r.OldValue)
                    .ExecuteUpdateAsync(s => s.SetProperty(x => x.LastSeenInValteFens, r.LastSeenInValteFens));
            }
        }

        public async Task SaveProgress(ValteFenProgress progress, CancellationToken cancellationToken = default)
        {
            // This delete and the insert that follows run as separate statements, so the pair
            // replaces the earlier row rather than updating it.
            await ValteFenProgress.Where(x => x.DealerCode == progress.DealerCode && x.VehicleName == progress.VehicleName)
                .ExecuteDeleteAsync(cancellationToken);
            ValteFenProgress.Add(progress);
            await SaveChangesAsync(cancellationToken);
            ChangeTracker.Clear();
        }
    }
}
