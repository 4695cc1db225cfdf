/*
 * Holds per-vehicle settings for turning extracted VIN features into VinDetail properties.
 * VinConfigurationCollection keys configurations by vehicle name, ignoring case, and uses an
 * empty-string key for the default. Its indexer creates a configuration when a name is missing.
 * AddFeatureToPropertyMappings and AddIgnoreFeatures fill only the configurations that exist when
 * they run. The shared Properties map is built once by reflection over VinDetail and resolves
 * property names for the mappings and for SetVinPropertyIfNull.
 */
using Precision.Common;
using Precision.Common.Data;
using Precision.ValteFen.Shared;

namespace Fatr.Jobs;

public class VinConfiguration
{
	public Dictionary<string, string> FeatureToPropertyMapping { get; set; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
	public PowertrainGrouping[] PowertrainGroupings { get; set; } = Array.Empty<PowertrainGrouping>();
	public string[] IgnoreFeatures { get; set; } = Array.Empty<string>();

	/// <summary>
	/// Only known property names and non-empty values are applied. A null current value or an empty
	/// string is replaced. Any other string gets the value appended after a comma unless it already
	/// contains it, ignoring case. Non-string values are left as they are.
	/// </summary>
	public static void SetVinPropertyIfNull(VinDetail vin, string propertyName, string value)
	{
		var properties = VinConfigurationCollection.Properties;
		if(properties.TryGetValue(propertyName, out var property))
		{
			if(value.IsNullOrEmpty()) { return; }

			var currentValue = property.GetValue(vin);
			if (currentValue is null)
			{
				property.SetValue(vin, value);
				return;
			}

			if(currentValue is string strVal)
			{
				if(strVal.IsNullOrEmpty())
				{
					property.SetValue(vin, value);
					
				} else if (!strVal.Contains(value, StringComparison.OrdinalIgnoreCase)) 
				{
					// For "Red" plus "Blue" this gives "Red,Blue"; a later "red" or "Re" changes
					// nothing because the check is a substring match.
					property.SetValue(vin, strVal + ","+ value); // concat the value.
				}

				return;
			}

		}

	}
}

public class VinConfigurationCollection
{
	public static readonly Dictionary<string, System.Reflection.PropertyInfo> Properties
		= typeof(VinDetail).GetProperties().ToDictionary(x => x.Name, StringComparer.OrdinalIgnoreCase);

	public Dictionary<string, VinConfiguration> Configurations { get; set; }
		= new Dictionary<string, VinConfiguration>(StringComparer.OrdinalIgnoreCase);


	/// <summary>
	/// Dictionary.Add throws on a vehicle name that repeats another, ignoring case, or on an empty
	/// name, which clashes with the default key.
	/// </summary>
	public VinConfigurationCollection(string[] vehicleNames)
	{
		// set up default config.
		Configurations.Add(String.Empty, new VinConfiguration());

		vehicleNames.ForEach(x =>
		{
			Configurations.Add(x, new VinConfiguration());
		});

	}

	public VinConfiguration this[string vehicleName]
	{
		get
		{
			if (Configurations.TryGetValue(vehicleName, out var config))
			{
				return config;
			}
			else
			{
				config = new VinConfiguration();
				Configurations.Add(vehicleName, config);
				return config;
			}
		}
	}

	public VinConfiguration[] All => Configurations.Values.ToArray();


	public void AddFeatureToPropertyMappings(VinTemplate[] vinTemplates)
	{

		foreach (var t in vinTemplates)
		{
			if (t.VehicleName.IsNotNullOrEmpty())
			{
				// The adding indexer, so a vehicle not passed to the constructor gets its own
				// configuration.
				AddTemplate(t, this[t.VehicleName]);
			}
			else
			{
				Configurations.Values.ForEach(config =>
				{
					AddTemplate(t, config);
				});
			}
		}

		// A column name unknown to VinDetail is rewritten to Extra on the template object itself,
		// and the first mapping seen for a file column wins.
		static void AddTemplate(VinTemplate t, VinConfiguration config)
		{
			if (!Properties.ContainsKey(t.VinTableColumnName))
			{
				t.VinTableColumnName = "Extra";
			}

			if (!config.FeatureToPropertyMapping.ContainsKey(t.VinFileColumnName)) // if we don't already have this mapping, add it.
			{
				config.FeatureToPropertyMapping.Add(t.VinFileColumnName, t.VinTableColumnName);
			}
		}
	}

	internal void AddIgnoreFeatures(VinTemplateIgnore[] ignoreFeatures)
	{
		foreach (var c in Configurations)
		{
			var items = ignoreFeatures.Where(x => x.VehicleName.IsNullOrEmpty() || x.VehicleName.Equals(c.Key, StringComparison.OrdinalIgnoreCase)).Select(x => x.VinFileColumnName).ToArray();
			c.Value.IgnoreFeatures = items;
		}
	}
}
