/*
 * Reads a JSON object whose property values are each a label/link object into a UsefulLinkResponse
 * holding one UsefulLink per property, in property order. The attribute routes UsefulLinkResponse
 * through UsefulLinksConverter, which only reads.
 */
using Newtonsoft.Json;

using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Precision.Common.HttpClients.Wbdo
{
	[JsonConverter(typeof(UsefulLinksConverter))]
	class UsefulLinkResponse
	{//REceived in Node/Convert directly from XHR as stream
		public UsefulLink[] Response { get; set; }
	}

	public class UsefulLink
	{
		public string Label { get; set; }
		public string Link { get; set; }
	}

	public class UsefulLinksConverter : JsonConverter
	{
		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			var result = new List<UsefulLink>();

			try
			{
				var jsonObject = JObject.Load(reader);

				foreach (var jsonProperty in jsonObject)
				{
					// Each value is written back to text and parsed again, so a value that is not
					// a JSON object throws. A missing label or link leaves that member null, and
					// the property name itself is dropped.
					var innerJsonObject = JObject.Parse(jsonProperty.Value.ToString());
					var label = innerJsonObject.Value<string>("label");
					var link = innerJsonObject.Value<string>("link");

					result.Add(new UsefulLink() { Label = label, Link = link });

				}
			}
			catch (Exception exception)
			{
				// Any failure while loading or reading surfaces as a JsonSerializationException,
				// with the original error kept as its inner exception.
				throw new JsonSerializationException("Error converting JSON to UsefulLink list.", exception);
			}

			return new UsefulLinkResponse() { Response = result.ToArray() };
		}

		public override bool CanRead => true;

		public override bool CanWrite => false;

		public override bool CanConvert(Type objectType)
		{
			return true;
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			throw new NotSupportedException();
		}
	}
}
