/*
 * Defines the EF Core context for the configuration database and the helpers that keep
 * VehicleNameFormatter's name lookup in step with it. OnModelCreating sets composite keys, keyless
 * views and queries, and tables that carry triggers. A final pass then makes every string column
 * non-Unicode. ConfigureStandardVehicleNames loads the VehicleNames rows into the formatter.
 * CreateVehicleName writes a missing name through a short-lived context and then reloads that
 * lookup. GetBrandExtension turns a division or brand code into a brand id from its first letter.
 */
using Microsoft.EntityFrameworkCore;

namespace Precision.Common.Data
{
    public class AppConfigContext : DbContext
    {
        public AppConfigContext()
        {
        }

        public AppConfigContext(DbContextOptions<AppConfigContext> options)
            : base(options)
        {
        }

        public virtual DbSet<Dealer> Dealers { get; set; }
        public virtual DbSet<DealerCode> DealerCodes { get; set; }
        public virtual DbSet<Global_Password> GlobalPassword { get; set; }
        public virtual DbSet<TableSync> TableSync { get; set; }
        public virtual DbSet<WbdoTranslation> WbdoTranslation { get; set; }
        /// <summary>
        /// WbdoTranslationBuild also enters the model through the Builds relationship and its own
        /// key setup below, so this set being private does not keep it out of the model.
        /// </summary>
        private DbSet<WbdoTranslationBuild> WbdoTranslationBuilds { get; set; }
        public virtual DbSet<vwDealerVehicles> vwDealerVehicles { get; set; }
        public virtual DbSet<AnalystOrder> AnalystOrders { get; set; }
        public virtual DbSet<Setting> Settings { get; set; }
        public virtual DbSet<EmailSetting> EmailSettings { get; set; }
        public virtual DbSet<Vehicle> Vehicles { get; set; }
        public virtual DbSet<VehicleEntity> VehicleEntities { get; set; }
        public virtual DbSet<VehicleEntityRegion> VehicleEntityRegions { get; set; }

        /// <summary>
        /// Internal so that DataExtensions in this assembly can add rows while callers outside
        /// cannot query the set.
        /// </summary>
        internal virtual DbSet<VehicleName> VehicleNames { get; set; }

        [Obsolete("CP-50: Use vehicle instead")]
        public virtual DbSet<VehicleOTD> OTDVehicles { get; set; }

        public virtual DbSet<RawVehicle> AllVehicles { get; set; }
        public virtual DbSet<IDPSettings> IDP_Settings { get; set; }
        public virtual DbSet<ValteFen_PowertrainLookup> ValteFen_PowertrainLookup { get; set; }
        public virtual DbSet<WbdoReplacement> WbdoReplacements { get; set; }
        public virtual DbSet<AnchorColumn> AnchorColumns { get; set; }
        public virtual DbSet<ReframingCode> ReframingCodes { get; set; }
        public virtual DbSet<IRControlledOption> IRControlledOptions { get; set; }
        
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Mapped to a view with no key, so its rows are read-only to EF Core and are never
            // tracked.
            modelBuilder.Entity<IRControlledOption>(entity =>
            {
                entity.ToTable("vwInventory_Reframing_Controlled_Option");
                entity.HasNoKey();
            });

            modelBuilder.Entity<VehicleEntityRegion>(entity =>
            {
                entity.HasKey(x => new
                {
                    x.EntityId, x.RegionCode, x.VehicleCatalogId
                });
            });
            
            modelBuilder.Entity<Dealer>(entity =>
            {
                entity.Property(e => e.DealerCodes).IsUnicode(false);
                entity.Property(e => e.DealerName).IsUnicode(false);
                entity.Property(e => e.Password).IsUnicode(false);
                entity.Property(e => e.UserName).IsUnicode(false);
                // HasTrigger tells the SQL Server provider that the table has triggers, so saves
                // avoid an OUTPUT clause that such triggers would reject; Dealer_Code, Table_Sync
                // and Vehicle_Entity are set up the same way.
                entity.ToTable("Dealer", t => t.HasTrigger("Dealer_Trigger"));
            });

            modelBuilder.Entity<DealerCode>(entity =>
            {
                // The key is DealerId plus Code, so the same code may appear under different
                // dealers.
                entity.HasKey(e => new { e.DealerId, e.Code });
                entity.Property(e => e.Code).IsUnicode(false);
                entity.Property(e => e.Country).IsUnicode(false);
                entity.Property(e => e.DivisionCode).IsUnicode(false);
                entity.Property(e => e.RegionCode).IsUnicode(false);
                entity.Property(e => e.ZoneCode).IsUnicode(false);
                entity.HasOne(d => d.Dealer).WithMany(p => p.DealerCode)
                    .HasForeignKey(d => d.DealerId)
                    .OnDelete(DeleteBehavior.ClientSetNull);
                entity.ToTable("Dealer_Code", t => t.HasTrigger("Dealer_Code_Trigger"));
            });

            modelBuilder.Entity<Global_Password>(entity =>
            {
                // Ids are never generated by the database, so every new Global_Password row must
                // be given its Id by the caller.
                entity.Property(e => e.Id).ValueGeneratedNever();
                entity.Property(e => e.GlobalPassword).IsUnicode(false);
            });

            modelBuilder.Entity<TableSync>(entity =>
            {
                entity.Property(e => e.TableName).IsUnicode(false);
                entity.Property(e => e.VehicleName).IsUnicode(false);
                entity.ToTable("Table_Sync", t => t.HasTrigger("Table_Sync_Trigger"));
            });

            modelBuilder.Entity<vwDealerVehicles>().HasKey(x => new
            {
                x.DealerID, x.CatalogId
            });
            // Current vehicles come from a keyless view and are read-only here.
            modelBuilder.Entity<Vehicle>().HasNoKey().ToView("vwCurrentVehicles");

            modelBuilder.Entity<VehicleEntity>(entity =>
            {
                entity.HasKey(x => new
                {
                    x.VehicleCatalogId, x.EntityId
                });
                entity.ToTable("Vehicle_Entity", tb => tb.HasTrigger("Vehicle_Entity_Trigger"));
            });

            // One value per property name for each app; the same pair may not appear twice.
            modelBuilder.Entity<Setting>().HasKey(x => new
            {
                x.AppName, x.Property
            });
            modelBuilder.Entity<IDPSettings>().HasKey(x => new
            {
                x.AppName, x.Property
            });

            modelBuilder.Entity<ReframingCode>(entity =>
            {
                entity.HasNoKey();
                // The entity reads from a raw cross-database SELECT rather than a table, and LINQ
                // written against it is wrapped around this query. The selected column names must
                // match ReframingCode's properties.
                entity.ToSqlQuery(@"SELECT ReframingKey, ShortCode, VehicleName, RegionCode, Body, Pep, Build FROM Lanromex_Inventory_Reframing.dbo.vwInventory_Reframing_Entry");
            });

            modelBuilder.Entity<WbdoTranslation>(entity =>
            {
                entity.HasKey(e => new { e.WersCode, e.VehicleKey });
                // Each build row points back to its translation through the same two columns that
                // form the translation's key, and it adds Build to make its own key.
                entity.HasMany(e => e.Builds)
                    .WithOne()
                    .HasForeignKey(e => new { e.WersCode, e.VehicleKey });
            });

            modelBuilder.Entity<WbdoTranslationBuild>()
                .HasKey(e => new { e.WersCode, e.VehicleKey, e.Build });

            modelBuilder.Entity<ValteFen_PowertrainLookup>(entity =>
            {
                entity.HasKey(e => new { e.Vehicle, e.BodyCode, e.PepCode });
            });

            modelBuilder.Entity<WbdoReplacement>(entity =>
            {
                entity.HasKey(e => new
                    { e.VehicleCatalogId, e.PropertyName, e.OriginalCode, e.OptionID });
            });

            // Has no DbSet property; it joins the model here so that Set<PendingDealer_Result>()
            // in spGetPendingDealerIDsAsync can return keyless procedure results.
            modelBuilder.Entity<PendingDealer_Result>(entity =>
            {
                entity.HasNoKey();
            });

            modelBuilder.Entity<AnchorColumn>(entity =>
            {
                entity.HasNoKey();
            });

            modelBuilder.Entity<VehicleOTD>(entity =>
            {
                entity.HasKey(e => new { e.VehicleKey, e.RegAllocVlCode });
            });

            // Runs after all the configuration above, so every string property of every entity in
            // the model ends up non-Unicode, including those not named in the calls above.
            modelBuilder.Model.GetEntityTypes()
                .SelectMany(t => t.GetProperties())
                .Where(p => p.ClrType == typeof(string))
                .ForEach(property => { property.SetIsUnicode(false); });
        }

        /// <summary>
        /// Projects each VehicleNames row to its report name paired with its standard and client
        /// names, then hands the result to the formatter. Building the Dictionary throws
        /// ArgumentException if two rows share a ReportVehicleName.
        /// </summary>
        public async Task ConfigureStandardVehicleNames()
        {
            VehicleNameFormatter.SetStandardFormats(new Dictionary<string, string[]>(await VehicleNames
                .Select(x =>  new KeyValuePair<string, string[]>(x.ReportVehicleName, new[] { x.StandardVehicleName, x.ClientVehicleName })).ToArrayAsync()));
        }

        public async Task<PendingDealer_Result[]> spGetPendingDealerIDsAsync(int runKey, CancellationToken cancellationToken)
        {
            // Set<T>() gives the keyless result type declared in OnModelCreating to the shared
            // procedure helper.
            return await SharedProcedures.spGetPendingDealerIDsAsync(Set<PendingDealer_Result>(),  runKey, cancellationToken);
        }
    }

    public static class DataExtensions
    {
        /// <summary>
        /// A row is written only when GetStandardNames returns false. In that case the out array is
        /// still read at indexes 0 and 1, so the formatter must fill it with at least two names
        /// even when it reports false.
        /// </summary>
        public static async Task CreateVehicleName(this DbContextOptions<AppConfigContext> options, string originalVehicleName)
        {
            if (!VehicleNameFormatter.GetStandardNames(originalVehicleName, out var names))
            {
                var entry = new VehicleName()
                {
                    ReportVehicleName = originalVehicleName, StandardVehicleName = names![0],
                    ClientVehicleName = names[1]
                };

                await CreateVehicleName(options, entry).ConfigureAwait(false);
            }
        }
        
        /// <summary>
        /// Uses its own context built from the options and disposed at the end of the method, so it
        /// does not depend on any context the caller holds.
        /// </summary>
        public static async Task CreateVehicleName(this DbContextOptions<AppConfigContext> options, VehicleName entry)
        {
            using AppConfigContext db = new AppConfigContext(options);
            db.VehicleNames.Add(entry);
            // Any save failure, such as a duplicate row, is swallowed. Execution still reaches the
            // reload below.
            try
            {
                await db.SaveChangesAsync(CancellationToken.None).ConfigureAwait(false);
            }
            catch (Exception)
            {
                // ignored
            }
            
            // Reloads the whole lookup from the database whether or not the save succeeded, so the
            // formatter reflects what is actually stored.
            await db.ConfigureStandardVehicleNames();
        }
    }
}

namespace Precision.Common.Data
{
    public static class GetBrandExtension
    {
        public static string GetBrandId(this DealerCode dealer)
        {
            return dealer.DivisionCode.GetBrandId();
        }

        public static string GetBrandId(this vwDealerVehicles vehicle)
        {
            return vehicle.Brand.GetBrandId();
        }

        private static string GetBrandId(this string division)
        {
            // Only the first letter matters, e.g. "L" or "LX" gives "1007" and "F" gives "1005". A
            // null division throws here.
            return division.StartsWith("L") ? "1007" : "1005";
        }
    }
}
