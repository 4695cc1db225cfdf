/*
 * Converts JSON timestamps to local DateTime values when reading, and writes DateTime values back
 * as offset timestamps.
 */
using Newtonsoft.Json;

namespace Precision.Common.Data.JSONConverters
{
	/// <summary>
	/// Reads a timestamp with an offset (or epoch milliseconds) as a local DateTime.
	/// </summary>
	public class DateTimeOffsetToLocalDateTimeConverter : JsonConverter
	{
		public override bool CanConvert(Type objectType) => objectType == typeof(DateTime) || objectType == typeof(DateTime?);

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			// Null or empty input gives default(DateTime), or null for DateTime?. An integer is
			// read as epoch milliseconds, so 0 becomes 1970-01-01 UTC shown in local time. Any
			// other value is parsed as a DateTimeOffset.
			return reader.Value switch
			{
				null or "" => objectType == typeof(DateTime) ? default(DateTime) : null,
				long milliseconds => DateTimeOffset.FromUnixTimeMilliseconds(milliseconds).LocalDateTime,
				DateTime dateTime => dateTime.ToLocalTime(),
				DateTimeOffset offset => offset.LocalDateTime,
				var value => DateTimeOffset.Parse(value.ToString()!).LocalDateTime,
			};
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			// A DateTime is written with the offset its kind implies; any other value writes null.
			writer.WriteValue(value is DateTime dateTime ? new DateTimeOffset(dateTime) : null);
		}
	}
}
