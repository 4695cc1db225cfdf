/*
 * Wires the compiler into dependency injection. The compiler, the factories, a singleton
 * ConfigurationStore, per-vehicle services built by factory lambdas and a scoped database context
 * are all registered. The lambdas read configuration data filtered by the scoped DealerVehicle.
 * After those, every concrete IFabricator or IStandardization in the assembly that has no
 * registration yet is added as transient. UpdateScopedDealerVehicle changes that vehicle's fields
 * in place, and later resolutions in the same scope read the new values. The file also holds small
 * nullable-number helpers, a weighted average and category sort lookups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValteFen.Compiler.Data;
using ValteFen.Compiler.Fabrication;
using ValteFen.Compiler.Standardizations;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace ValteFen.Compiler
{
    public static class Extensions
    {
        /// <summary>
        /// This is the main headquarters extension method for initializing the Fasturn Compiler
        /// * Finds all IFabricators - adds as Transient
        /// * Finds all IStandardizations - adds as Transient
        /// * Using the IConfiguration, finds the database and registers a singleton with all of the ConfigurationStore data
        /// * Sets the Configured sortOrder as a singleton service wher applicable within each Standardization Factory
        /// </summary>
        /// <param name="services"></param>
        /// <param name="config"></param>
        /// <returns></returns>
        public static IServiceCollection AddValteFenCompiler(this IServiceCollection services, IConfiguration config)
        {
            // Order matters here. AddRemainingServices runs after the factory registrations so
            // that types already registered keep their factory and are not added a second time as
            // plain transients.
            services
                .AddScoped<ValteFenCompiler>()

                .AddScoped<StandardizationFactory>()
                .AddScoped<FabricationFactory>()

                .AddSingleton<ConfigurationStoreFactory.ConfigurationStore>()


                .AddServicesFromDatabase()

                .AddScoped<DealerVehicle>()
                .AddScoped<Data.Journal>()

                .AddRemainingServices();

            // Both the context and its options are scoped, so each scope gets its own context. It
            // connects with the "DefaultConnection" string and has sensitive data logging enabled.
            services.AddDbContext<LocalDbContext>(
                    options => options.UseSqlServer(config.GetConnectionString("DefaultConnection"))
                     .EnableSensitiveDataLogging(),
                    contextLifetime: ServiceLifetime.Scoped,
                    optionsLifetime: ServiceLifetime.Scoped);

            return services;
        }


        private static IServiceCollection AddServicesFromDatabase(this IServiceCollection services)
        {
            // Each factory below resolves the DealerVehicle scoped to the current scope. Transient
            // ones re-read it on every resolution. Scoped ones keep their first result for the
            // whole scope, so the vehicle must be set before they are first resolved.
            return services
                .AddSingleton(svc => ConfigurationStoreFactory.CreateStore(svc))
                .AddSingleton(svc => svc.GetRequiredService<ConfigurationStoreFactory.ConfigurationStore>().CategorySort)
                .AddScoped(svc =>
                {
                    var db = svc.GetRequiredService<ConfigurationStoreFactory.ConfigurationStore>();
                    var vehicle = svc.GetRequiredService<DealerVehicle>();
                    return db.GetCategoryReplacements_ForVehicle(vehicle.VehicleName);
                })
                .AddTransient(svc =>
                {
                    var db = svc.GetRequiredService<ConfigurationStoreFactory.ConfigurationStore>();
                    var vehicle = svc.GetRequiredService<DealerVehicle>();
                    return db.GetCustomOrderGuideByDealerVehicle(vehicle);
                })
                .AddTransient(svc =>
                {
                    var db = svc.GetRequiredService<ConfigurationStoreFactory.ConfigurationStore>();
                    var vehicle = svc.GetRequiredService<DealerVehicle>();
                    return new StandardizeOptionsToDelete(db.GetOptionsToDeleteForVehicle(vehicle.VehicleName));
                })
                .AddTransient(svc =>
                {
                    var db = svc.GetRequiredService<ConfigurationStoreFactory.ConfigurationStore>();
                    var vehicle = svc.GetRequiredService<DealerVehicle>();
                    return new CodesToExcludeFromBodySummary_Region(db.BodySummaryExclusions, vehicle.RegionCode);
                })
                .AddTransient(svc =>
                {
                    var db = svc.GetRequiredService<ConfigurationStoreFactory.ConfigurationStore>();
                    var vehicle = svc.GetRequiredService<DealerVehicle>();
                    return new StandardizeIYST(db.GetIystForVehicle(vehicle.VehicleName));
                })
                .AddTransient(svc =>
                {

                    var db = svc.GetRequiredService<ConfigurationStoreFactory.ConfigurationStore>();
                    var vehicle = svc.GetRequiredService<DealerVehicle>();
                    // Only custom totals whose VehicleName equals the scoped vehicle's name are
                    // passed in. An empty array is passed when none match.
                    var cts = db.CustomTotals.Where(x => x.VehicleName == vehicle.VehicleName).ToArray();

                    var journal = svc.GetRequiredService<Journal>();

                    return new FabricateCustomTotalRows(cts, journal);
                })
                .AddTransient(svc =>
                {
                    var db = svc.GetRequiredService<ConfigurationStoreFactory.ConfigurationStore>();
                    var vehicle = svc.GetRequiredService<DealerVehicle>();
                    return new StandardizeRefraimingOptions(db.GetInventoryReframings_ForDealerVehicle(vehicle));
                })
                .AddScoped(svc =>
                {
                    var db = svc.GetRequiredService<ConfigurationStoreFactory.ConfigurationStore>();
                    var vehicle = svc.GetRequiredService<DealerVehicle>();

                    // The same vehicle-filtered reframings feed both StandardizeRefraimingOptions
                    // and this scoped FabricateReframings.
                    var subCategories = db.GetInventoryReframings_ForDealerVehicle(vehicle);

                    return new FabricateReframings(subCategories);
                });
        }


        /// <summary>
        /// Caches the reflection scan from GetAllServices for the life of the process.
        /// </summary>
        private static Type[] ServiceTypes { get; set; }

        /// <summary>
        /// Any IFabricators or IStandardizations declared within this assembly will be registered - 
        /// again these are registered whether or not they are used
        /// </summary>
        /// <param name="services"></param>
        /// <returns></returns>
        private static IServiceCollection AddRemainingServices(this IServiceCollection services)
        {
            var implementations = GetAllServices();
            foreach (var implementation in implementations)
            {
                // A type is skipped when any descriptor already uses it as its service type,
                // whatever its lifetime.
                if(!services.Any(sd => sd.ServiceType == implementation))
                {
                    services.AddTransient(implementation);
                }
            }
            return services;
        }
        private static Type[] GetAllServices()
        {
            // The assembly is scanned on the first call only, and later calls return the cached
            // array.
            if(ServiceTypes == null)
            {
                var thisAssembly = System.Reflection.Assembly.GetExecutingAssembly();

                Type fabricatorType = typeof(Fabrication.IFabricator);
                Type standardizationType = typeof(IStandardization);

                bool IsFabricatorOrStandardization(Type t)
                {
                    // Interfaces and abstract classes are excluded because they cannot be
                    // constructed.
                    return (fabricatorType.IsAssignableFrom(t) || standardizationType.IsAssignableFrom(t)) && !t.IsInterface && !t.IsAbstract;
                }

                ServiceTypes = thisAssembly.GetTypes().Where(IsFabricatorOrStandardization).ToArray();
            }

            return ServiceTypes;
        }

        public static short? ToNullIfZero(this short? value)
        {
            // Zero becomes null, and null stays null.
            return value == 0 ? default(short?) : value;
        }
        public static short? ToNullIfZero(this int? value)
        {
            // The explicit cast to short cannot hold values outside short's range. It truncates in
            // an unchecked context and throws OverflowException in a checked one.
            return value == null || value == 0 ? default(short?) : (short)value.Value;
        }

        public static decimal? ToNullIfZero(this decimal? value)
        {
            return value == 0 ? default(decimal?) : value;
        }
        public static decimal? RoundIfNotNull(this decimal? value, int precision)
        {
            if (value is null) return null;
            // Math.Round on decimal uses banker's rounding by default, so 2.345 at precision 2
            // gives 2.34.
            return Math.Round(value.Value, precision);
        }

        public static bool IsNotNullOrZero(this decimal? value)
        {
            return value != null && value != 0;
        }
        public static bool IsNotNullOrZero(this int? value)
        {
            return value != null && value != 0;
        }
        public static bool IsNotNullOrZero(this short? value)
        {
            return value != null && value != 0;
        }

        /// <summary>
        /// Returns the count-weighted mean of the averages. Rows with a null, zero or negative
        /// count or average are dropped first, and null is returned if none remain.
        /// </summary>
        public static decimal? ThisWeightedAverage<T>(this IEnumerable<T> records, Func<T, int?> count, Func<T, int?> avg)
        {
            var weight = records.Select(x => new { cnt = count(x).GetValueOrDefault(), avg = (decimal)avg(x).GetValueOrDefault() })
                .Where(x => x.avg > 0 && x.cnt > 0)
                .ToArray();

            if (weight.Length == 0) return null;

            var totalCount = weight.Sum(x => x.cnt);

            // Counts 2 and 3 with averages 10 and 20 give (2*10 + 3*20) / 5 = 16. Decimal division
            // keeps the fraction.
            return weight.Sum(x => x.cnt * x.avg) / totalCount;
        }


        /// <summary>
        /// Quick method for updating the scoped DealerVehicle service later in a service's life
        /// </summary>
        /// <param name="scope"></param>
        /// <param name="vehicle"></param>
        public static void UpdateScopedDealerVehicle(this IServiceScope scope, DealerVehicle vehicle)
        {
            // The scoped instance is changed in place rather than replaced, because services in
            // this scope that receive DealerVehicle hold this same object.
            var existingVehicle = scope.ServiceProvider.GetRequiredService<DealerVehicle>();
            existingVehicle.Country = vehicle.Country;
            existingVehicle.DealerCode = vehicle.DealerCode;
            existingVehicle.DealerID = vehicle.DealerID;
            existingVehicle.DealerName = vehicle.DealerName;
            existingVehicle.HasEntity = vehicle.HasEntity;
            existingVehicle.IsIR = vehicle.IsIR;
            existingVehicle.IsOTD = vehicle.IsOTD;
            existingVehicle.RegionCode = vehicle.RegionCode;
            existingVehicle.VehicleKey = vehicle.VehicleKey;
            existingVehicle.VehicleName = vehicle.VehicleName;
            existingVehicle.SpecialtyConfigs = vehicle.SpecialtyConfigs;
        }

        public static string GetSummarySort(this ValteFenCategorySort[] sorts, string categoryName)
        {
            // The first matching category wins. A null array, a missing category or a null sort
            // all fall back to "zz", which places them after keys that start with any earlier
            // letter under ordinal ordering.
            return sorts?.FirstOrDefault(x => x.Category == categoryName)?.SummarySort ?? "zz";
        }
        public static string GetDetailSort(this ValteFenCategorySort[] sorts, string categoryName)
        {
           // Uses the same "zz" fallback as GetSummarySort, so unknown categories group together
           // in both orderings.
           return sorts?.FirstOrDefault(x => x.Category == categoryName)?.DetailSort ?? "zz";
        }
    }
}
