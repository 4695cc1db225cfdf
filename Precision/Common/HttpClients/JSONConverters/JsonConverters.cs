using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Precision.Common.HttpClients.Wbdo;

namespace Precision.Common.HttpClients.JSONConverters
{
	/// <summary>
	/// Reads the feature groups of a configuration response into one list: an object keyed by
	/// feature or group id, where a group holds its own features under "Features" (or a plain
	/// array). Writes the list back as an object keyed by id.
	/// </summary>
	public class FeatureDictionaryConverter : JsonConverter<List<Feature>>
	{
		public override List<Feature> ReadJson(JsonReader reader, Type objectType, List<Feature> existingValue, bool hasExistingValue, JsonSerializer serializer)
		{
			var features = new List<Feature>();
			AddFeatures(JToken.Load(reader), features, serializer);
			return features;
		}

		private static void AddFeatures(JToken token, List<Feature> features, JsonSerializer serializer)
		{
			if (token is JArray array)
			{
				foreach (var item in array) AddFeatures(item, features, serializer);
			}
			else if (token is JObject obj)
			{
				if (obj["Features"] is JToken group)
					AddFeatures(group, features, serializer);
				else if (obj["id"] != null)
					features.Add(obj.ToObject<Feature>(serializer));
				else
					foreach (var property in obj.Properties()) AddFeatures(property.Value, features, serializer);
			}
		}

		public override void WriteJson(JsonWriter writer, List<Feature> value, JsonSerializer serializer)
		{
			serializer.Serialize(writer, value?.ToDictionary(x => x.id));
		}
	}

	/// <summary>
	/// Reads one feature group (or a plain array) into a list, as FeatureDictionaryConverter does;
	/// writes it back as an array.
	/// </summary>
	public class FeatureListConverter : FeatureDictionaryConverter
	{
		public override void WriteJson(JsonWriter writer, List<Feature> value, JsonSerializer serializer)
		{
			serializer.Serialize(writer, value?.ToArray());
		}
	}

	/// <summary>
	/// A string, or null for anything that is not a plain value (the API sends objects or arrays
	/// where it has none).
	/// </summary>
	public class StringOrNullJsonConverter : JsonConverter<string>
	{
		public override string ReadJson(JsonReader reader, Type objectType, string existingValue, bool hasExistingValue, JsonSerializer serializer)
		{
			var token = JToken.Load(reader);
			return token is JValue { Value: not null } value ? value.Value.ToString() : null;
		}

		public override void WriteJson(JsonWriter writer, string value, JsonSerializer serializer) => writer.WriteValue(value);
	}

	/// <summary>
	/// "true" (any case) or true is true; any other value is false.
	/// </summary>
	public class StringBoolJsonConverter : JsonConverter<bool>
	{
		public override bool ReadJson(JsonReader reader, Type objectType, bool existingValue, bool hasExistingValue, JsonSerializer serializer)
		{
			return string.Equals(JToken.Load(reader).ToString(), "true", StringComparison.OrdinalIgnoreCase);
		}

		public override void WriteJson(JsonWriter writer, bool value, JsonSerializer serializer) => writer.WriteValue(value ? "true" : "false");
	}

	/// <summary>
	/// Trims the white space around a string value.
	/// </summary>
	public class TrimmingConverter : JsonConverter<string>
	{
		public override string ReadJson(JsonReader reader, Type objectType, string existingValue, bool hasExistingValue, JsonSerializer serializer)
		{
			return (reader.Value as string)?.Trim() ?? reader.Value?.ToString();
		}

		public override void WriteJson(JsonWriter writer, string value, JsonSerializer serializer) => writer.WriteValue(value?.Trim());
	}
}
