/*
 * Turns an order preview's ValidateInvoice object into "description!value" strings through a
 * read-only converter.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Precision.Common.HttpClients.JSONConverters;
using Serilog;
namespace Precision.Common.HttpClients.Wbdo;

public class PreviewOrderResponse
{
	[JsonProperty("ValidateInvoice")]
	[JsonConverter(typeof(PreviewDetailConverter))]
	public string[] Details { get; set; }
}
/// <summary>
/// The attribute on Details bypasses CanConvert, so false keeps it out of general use; serializing
/// Details throws.
/// </summary>
public class PreviewDetailConverter : JsonConverter
{
	public override bool CanRead => true;
	public override bool CanConvert(Type objectType)
	{
		return false;
	}

	public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
	{
		throw new NotSupportedException("PreviewDetailConverter does not support writing.");
	}

	public override object ReadJson(JsonReader reader, Type objectType, object existingValue,
		JsonSerializer serializer)
	{
		// A load error is dropped silently and later errors are logged, giving an empty or partial
		// array rather than an exception.
		List<string> values = new List<string>();
		JObject invoice = null;
		try
		{
			invoice = JObject.Load(reader);
		}
		catch (Exception)
		{
		}

		if (invoice != null)
		{
			try
			{
				// Pairs by index: descriptions [{value:"Base"}] with values [{value:"100"}] give
				// "Base!100".
				foreach (var item in invoice["invoiceItems"].ToArray())
				{
					var itemValues = item["values"].ToArray();
					var descriptions = item["descriptions"].ToArray();
					for (int i = 0; i < itemValues.Length; i++)
					{
						values.Add($"{descriptions[i]["value"]}!{itemValues[i]["value"]}");
					}
				}
			}
			catch (Exception ex)
			{
				Log.Error(ex,"PreviewDetailConverter failed to deserialize object.");
			}
		}

		return values.ToArray();
	}
}
