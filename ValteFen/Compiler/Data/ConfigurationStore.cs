/*
 * Loads configuration tables into an in-memory cache and answers per-vehicle lookups from it.
 * CreateStore opens a DI scope, builds a store and fills it through Initialize. Initialize runs
 * each Load extension method in turn and stamps CacheLoadedOn. RefreshConfigurationStoreIfStale
 * compares the newest TableSyncs time for four tables with that stamp and reloads the scoped store
 * when the sync is newer. Most getters return an empty array when nothing matches;
 * GetDealerVehicle returns null.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Precision.Common;
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;

namespace ValteFen.Compiler.Data
{
    public static class ConfigurationStoreFactory
    {
        public static ConfigurationStore CreateStore(IServiceProvider provider)
        {
            // The scope and its DbContext are disposed when this method returns. That is fine
            // because Initialize materializes every query with ToArray first.
            using var scope = provider.CreateScope();
            var db = scope.ServiceProvider.GetRequiredService<LocalDbContext>();
            var store = new ConfigurationStore();
            store.Initialize(db);
            return store;
        }

        public static void RefreshConfigurationStoreIfStale(IServiceProvider serviceProvider)
        {
            using var scope = serviceProvider.CreateScope();
            var db = scope.ServiceProvider.GetRequiredService<LocalDbContext>();
            // Refreshes whichever ConfigurationStore instance the container resolves for this
            // scope.
            var store = scope.ServiceProvider.GetRequiredService<ConfigurationStore>();
            // Only the newest LastUpdatedDate among these four sync entries counts. A change to
            // any one of them reloads every cached set, not just the matching table.
            var max = db.TableSyncs.Where(x => new[] { "vwDealerVehicles", "ValteFen_Compiler", "POF_Config", "ValteFen_Replacement_IYST" }.Contains(x.TableName)).Max(x => x.LastUpdatedDate);
            // CacheLoadedOn starts at DateTime.MinValue, so a store that was never initialized
            // reloads on its first check.
            if (max > store.CacheLoadedOn)
            {
                store.Initialize(db);
            }
        }

        internal static InventoryReframing[] LoadInventoryReframings(this LocalDbContext db)
        {
            var result = db.InventoryReframings.FromSqlRaw("SELECT * FROM [Lanromex_Inventory_Reframing].[dbo].[vwInventory_Reframing_Entry]").AsNoTracking().ToArray();
            // Normalizes each comma list by dropping empty entries before rejoining, so "1,,2,"
            // becomes "1,2". A null Weights stays null because of the ?. operator.
            result.ForEach(x => x.Weights = x.Weights?.Split(",", StringSplitOptions.RemoveEmptyEntries).StringJoin(","));
            return result;
        }

        internal static Dictionary<string, Replacement_IYST[]> LoadIYSTReplacements(this LocalDbContext db)
        {
            // GroupBy uses the default case-sensitive comparer, but the dictionary ignores case.
            // Names differing only in case, such as "Abc" and "ABC", form two groups that collide
            // as keys, and ToDictionary throws ArgumentException.
            return db.Replacements_IYST
                .FromSqlRaw("SELECT * FROM Precision_App_Config.dbo.ValteFen_Replacement_IYST").AsNoTracking().ToArray()
                .GroupBy(x => x.Vehicle)
                .ToDictionary(x => x.Key, x => x.ToArray(), StringComparer.OrdinalIgnoreCase);
        }

        internal static CodesToExcludeFromBodySummary[] LoadCodesToExcludeFromBodySummary(this LocalDbContext db)
        {
            return db.ExcludeFromBodySummary.FromSqlRaw("SELECT * FROM Precision_App_Config.dbo.ValteFen_CodesToExcludeFromBodySummary").AsNoTracking().ToArray();
        }

        internal static Dictionary<string, Replacement_OptionsToDelete[]> LoadOptionsToDelete(this LocalDbContext db)
        {
            // Same grouping as the IYST load: case-insensitive lookup, and a throw if vehicle
            // names differ only by case.
            return db.Replacement_OptionsToDelete
                .FromSqlRaw("SELECT * FROM Precision_App_Config.dbo.ValteFen_Replacement_OptionsToDelete").AsNoTracking().ToArray()
                .GroupBy(x => x.Vehicle)
                .ToDictionary(x => x.Key, x => x.ToArray(), StringComparer.OrdinalIgnoreCase);
        }

        internal static Dictionary<Standardizations.StandardizeCustomColors.CountryVehicle, CustomOrderGuide[]> LoadCustomOrderGuide(this LocalDbContext db)
        {
            // Each code column is selected twice, under its stored name and under an alias, so the
            // raw query supplies every column the entity mapping reads.
            return db.CustomOrderGuides
                .FromSqlRaw(@"
                    SELECT [Vehicle],[Country],[Col1Code],[Col1Code] AS CategoryCode, [Col2Code], [Col2Code] as SubCategoryCode,[Sort],[HTMLColor]
                    FROM [Precision_App_Config].[dbo].[ValteFen_CustomOrderGuide]").AsNoTracking().ToArray()
                .GroupBy(x => new Standardizations.StandardizeCustomColors.CountryVehicle(x))
                .ToDictionary(x => x.Key, x => x.ToArray());
        }

        internal static Replacement_Category[] LoadCategoryReplacements(this LocalDbContext db)
        {
            return db.Replacement_Categories.FromSqlRaw("SELECT * FROM Precision_App_Config.dbo.ValteFen_Replacement_Category").AsNoTracking().ToArray();
        }

        internal static ValteFenCategorySort[] LoadCategorySorts(this LocalDbContext db)
        {
            return db.Categories.FromSqlRaw("SELECT * FROM Precision_App_Config.dbo.ValteFen_Category_Sort").AsNoTracking().ToArray();
        }

        internal static CustomTotalsSearch[] LoadCustomTotalsConfiguration(this LocalDbContext db)
        {
            // Raw rows are reshaped by CreateSearchCriteria into one CustomTotalsSearch per
            // ConfigID before they are cached.
            var configurations = db.CustomTotalsConfigurations.FromSqlRaw("SELECT * FROM Precision_App_Config.dbo.ValteFen_CustomTotals_Configuration").AsNoTracking().ToArray();
            return configurations.CreateSearchCriteria();
        }


        /// <summary>
        /// Holds the cached configuration sets. Each Initialize call replaces all of them, and the
        /// getters read them without copying.
        /// </summary>
        public class ConfigurationStore
        {
            private readonly ILogger log;
            private Dictionary<string, Replacement_IYST[]> IYST_ByVehicle;
            private Dictionary<string, Replacement_OptionsToDelete[]> OptionsToDelete_ByVehicle;
            private Dictionary<Standardizations.StandardizeCustomColors.CountryVehicle, CustomOrderGuide[]> CustomOrderGuide_ByCountryVehicle;
            private InventoryReframing[] Reframings;

            public CustomTotalsSearch[] CustomTotals { get; private set; }
            public CodesToExcludeFromBodySummary[] BodySummaryExclusions { get; private set; }
            private Replacement_Category[] CategoryReplacements { get; set; }
            public ValteFenCategorySort[] CategorySort { get; set; }
            public DealerVehicle[] DealerVehicles { get; set; }
            public DateTime CacheLoadedOn { get; private set; } = DateTime.MinValue;

            public ConfigurationStore()
            {
                // Tags every log entry from this store with SourceContext "ConfigurationStore".
                log = Log.ForContext("SourceContext", "ConfigurationStore");
            }

            public void Initialize(LocalDbContext db)
            {
                log.Information("Refreshed Configuration Store Cache");
                // The stamp is set before any load. A table synced while loading is therefore
                // newer than the stamp and triggers another reload. If a load throws, the stamp
                // has already advanced: sets loaded earlier are replaced, and later ones keep
                // their previous values.
                CacheLoadedOn = DateTime.Now;
                Reframings = db.LoadInventoryReframings();
                IYST_ByVehicle = db.LoadIYSTReplacements();
                BodySummaryExclusions = db.LoadCodesToExcludeFromBodySummary();
                OptionsToDelete_ByVehicle = db.LoadOptionsToDelete();
                CustomOrderGuide_ByCountryVehicle = db.LoadCustomOrderGuide();
                CategoryReplacements = db.LoadCategoryReplacements();
                CategorySort = db.LoadCategorySorts();
                DealerVehicles = db.LoadDealerVehicles();
                CustomTotals = db.LoadCustomTotalsConfiguration();
            }

            public InventoryReframing[] GetInventoryReframings_ForDealerVehicle(DealerVehicle dealerVehicle)
            {
                // Only vehicles flagged IsIR get reframings; all others receive an empty array
                // without a search.
                if (dealerVehicle.IsIR == false)
                {
                    return Array.Empty<InventoryReframing>();
                }

                // RegionCode must match exactly, including case, while VehicleName is compared
                // ignoring case.
                var search = Reframings.Where(x => x.RegionCode == dealerVehicle.RegionCode)
                    .Where(x => x.VehicleName.Equals(dealerVehicle.VehicleName, StringComparison.OrdinalIgnoreCase)).ToArray();
                if (!search.Any())
                {
                    // An empty match is logged as an error, but the empty array is still returned
                    // rather than thrown.
                    log.Error("No refraimings found for {@RegionVehicle}", dealerVehicle);
                }
                else if (search.All(x => x.Build.IsNullOrEmpty()))
                {
                    log.Warning("No options found for {@RegionVehicle}", dealerVehicle);
                }
                return search;
            }

            public Replacement_IYST[] GetIystForVehicle(string vehicleName)
            {
                if (IYST_ByVehicle.TryGetValue(vehicleName, out var mappings))
                {
                    // Mutates the cached objects in place, turning blank or whitespace ConcepCode
                    // values into null. Every caller shares the same array, and repeated calls
                    // change nothing further.
                    mappings.ForEach(x => x.ConcepCode = x.ConcepCode.IsNullOrWhiteSpace() ? null : x.ConcepCode);
                    return mappings;
                }
                return Array.Empty<Replacement_IYST>();
            }

            public Replacement_OptionsToDelete[] GetOptionsToDeleteForVehicle(string vehicleName)
            {
                // Lookup ignores case. On a miss TryGetValue leaves result null, and ?? turns it
                // into an empty array.
                OptionsToDelete_ByVehicle.TryGetValue(vehicleName, out var result);
                return result ?? Array.Empty<Replacement_OptionsToDelete>();
            }

            public CustomOrderGuide[] GetCustomOrderGuideByDealerVehicle(DealerVehicle dealerVehicle)
            {
                var key = new Standardizations.StandardizeCustomColors.CountryVehicle(dealerVehicle);
                CustomOrderGuide_ByCountryVehicle.TryGetValue(key, out var values);
                return values ?? Array.Empty<CustomOrderGuide>();
            }

            public Standardizations.StandardizeCategoryNames GetCategoryReplacements_ForVehicle(string vehicleName)
            {
                // Builds a fresh StandardizeCategoryNames on every call from the full cached
                // replacement list and the vehicle name.
                return Standardizations.StandardizeCategoryNames.Create(CategoryReplacements, vehicleName);
            }

            public DealerVehicle GetDealerVehicle(string dealerCode, string vehicleName)
            {
                // Both fields must match exactly, including case. Returns the first match, or null
                // when none exists.
                return DealerVehicles.Where(x => x.DealerCode == dealerCode && x.VehicleName == vehicleName).FirstOrDefault();
            }
        }

    }
}
