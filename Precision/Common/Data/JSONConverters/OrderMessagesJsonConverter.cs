/*
 * A read-only Json.NET converter that turns an object's "message" array of value/type/source/id
 * entries into one string. The string is the entries' values joined by Environment.NewLine, and
 * null is returned whenever there is nothing to join or reading fails.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using System;
using System.Linq;

namespace Precision.Common.Data.JSONConverters
{
	public class OrderMessagesJsonConverter : JsonConverter
	{
		private readonly Type[] _types;

		public OrderMessagesJsonConverter()
		{

		}

		public OrderMessagesJsonConverter(params Type[] types)
		{
			_types = types;
		}

		/// <summary>
		/// Writing is not supported; any serialization routed through this converter throws.
		/// </summary>
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			throw new NotImplementedException("Unnecessary.");
		}

		/// <summary>
		/// For example, {"message":[{"value":"A"},{"value":"B"}]} yields "A" and "B" on separate
		/// lines. A missing "message", an empty array or any exception (such as a non-array token)
		/// yields null, and exceptions are logged as warnings.
		/// </summary>
		public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
			JsonSerializer serializer)
		{
			try
			{
				// Load JObject from stream
				var jObject = JObject.Load(reader);

				// Create target object based on JObject
				var token = jObject["message"];
				if (token == null) return null;

				var orderMessages = token.ToObject<WbdoOrderMessage[]>();
				var messages = orderMessages.Select(x => x.ToString()).ToArray();
				if (messages.Length == 0) return null;

				return string.Join(Environment.NewLine, messages);

			}
			catch (Exception ex)
			{
				Log.Warning("Failed to deserialize Order Messages: {reason}", ex.Message);
				return null;
			}
		}

		public override bool CanRead => true;

		/// <summary>
		/// Accepts every type, so whatever member it is attached to is read through ReadJson.
		/// </summary>
		public override bool CanConvert(Type objectType)
		{
			return true;
		}

		/// <summary>
		/// Only Value reaches the output; the other fields are read but ignored by ToString.
		/// </summary>
		private class WbdoOrderMessage
		{
			[JsonProperty("value")]
			public string Value { get; set; }

			[JsonProperty("type")]
			public string Type { get; set; }

			[JsonProperty("source")]
			public string Source { get; set; }

			[JsonProperty("id")]
			public string Id { get; set; }

			public override string ToString()
			{
				return Value;
			}
		}

	}
}
