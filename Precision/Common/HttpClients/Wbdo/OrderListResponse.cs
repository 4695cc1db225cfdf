/*
 * Describes one order row from an order list response, mostly string fields paired as id and
 * display text, such as bodyId and body. Nested types carry the message list and the svsam
 * reasons, and Messages flattens the former into text. The two timestamps go through
 * DateTimeOffsetToLocalDateTimeConverter while the other dates use default handling. BodySaleCode
 * is only derived from Body when a caller runs SetBodySaleCodeIfMissing.
 */
using Newtonsoft.Json;
using Precision.Common.HttpClients.JSONConverters;
using Precision.Common.Data.JSONConverters;

namespace Precision.Common.HttpClients.Wbdo;

public class OrderListResponse
{
    [JsonProperty("bodyId")]
    public string BodyId { get; set; }

    [JsonProperty("body")]
    public string Body { get; set; }
    
    [JsonProperty("bodySaleCode")]
    public string BodySaleCode { get; set; }

    /// <summary>
    /// Nullable, so an absent buildDate stays null, unlike CreatedTimestamp and OrderCreatedDate,
    /// which keep DateTime's default when their key is absent.
    /// </summary>
    [JsonProperty("buildDate")]
    public DateTime? BuildDate { get; set; }

    [JsonProperty("buildWeek")]
    public DateTime? BuildWeek { get; set; }
    
    [JsonProperty("catalog")]
    public string Catalog { get; set; }
    
    [JsonProperty("catalogId")]
    public string CatalogId { get; set; }
    
    [JsonProperty("codeId")]
    public string CodeId { get; set; }
    
    [JsonProperty("code")]
    public string Code { get; set; }
    
    /// <summary>
    /// Typed as object, so Newtonsoft keeps JSON objects and arrays as tokens and primitives as
    /// plain values.
    /// </summary>
    [JsonProperty("commodities")]
    public object Commodities { get; set; }
    
    [JsonProperty("createdTimestamp")]
    [JsonConverter(typeof(DateTimeOffsetToLocalDateTimeConverter))]
    public DateTime CreatedTimestamp { get; set; }
    
    [JsonProperty("cvosOrderReference")]
    public string CvosOrderReference { get; set; }
    
    [JsonProperty("engineId")]
    public string EngineId { get; set; }
    
    [JsonProperty("engine")]
    public string Engine { get; set; }
    
    /// <summary>
    /// A missing lockOrder leaves false.
    /// </summary>
    [JsonProperty("lockOrder")]
    public bool LockOrder { get; set; }
    
    [JsonProperty("messageFlag")]
    public string MessageFlag { get; set; }
    
    [JsonProperty("messages")]
    public OrderListMessages OrderMessages { get; set; }
    
    /// <summary>
    /// Has no setter, so deserialization never sets it; it is rebuilt from OrderMessages on every
    /// read and is null when OrderMessages is null.
    /// </summary>
    public string Messages
    {
        get
        {
            return OrderMessages?.ToString();
        }
    }
    
    /// <summary>
    /// Plain int, so a missing modelYear leaves 0.
    /// </summary>
    [JsonProperty("modelYear")]
    public int ModelYear { get; set; }
    
    [JsonProperty("mofferId")]
    public string MofferId { get; set; }
    
    [JsonProperty("moffer")]
    public string Moffer { get; set; }
    
    [JsonProperty("orderEditCode")]
    public string OrderEditCode { get; set; }
    
    [JsonProperty("orderSource")]
    public string OrderSource { get; set; }
    
    [JsonProperty("orderNo")]
    public string OrderNo { get; set; }

    [JsonProperty("paintId")]
    public string PaintId { get; set; }

    [JsonProperty("paint")]
    public string Paint { get; set; }

    [JsonProperty("priority")]
    public string Priority { get; set; }

    [JsonProperty("orderCreatedDate")]
    public DateTime OrderCreatedDate { get; set; }

    [JsonProperty("receiptDate")]
    public string ReceiptDate { get; set; }

    [JsonProperty("rowId")]
    public string RowId { get; set; }

    [JsonProperty("status")]
    public string Status { get; set; }

    [JsonProperty("statusCode")]
    public string StatusCode { get; set; }

    [JsonProperty("sobOrderReference")]
    public string SobOrderReference { get; set; }

    /// <summary>
    /// The JSON key svsamreasons lands on a property named NspReasons.
    /// </summary>
    [JsonProperty("svsamreasons")]
    public SvsamReasons NspReasons { get; set; }

    [JsonProperty("svsamindicator")]
    public string Svsamindicator { get; set; }
    
    [JsonProperty("transmissionId")]
    public string TransmissionId { get; set; }

    [JsonProperty("transmission")]
    public string Transmission { get; set; }

    [JsonProperty("trimId")]
    public string TrimId { get; set; }
    
    [JsonProperty("trim")]
    public string Trim { get; set; }

    [JsonProperty("type")]
    public string Type { get; set; }

    [JsonProperty("typeCode")]
    public string TypeCode { get; set; }

    [JsonProperty("updatedTimestamp")]
    [JsonConverter(typeof(DateTimeOffsetToLocalDateTimeConverter))]
    public DateTime UpdatedTimestamp { get; set; }

    [JsonProperty("vin")]
    public string Vin { get; set; }

    [JsonProperty("wheelBaseId")]
    public string? WheelBaseId { get; set; }
    
    [JsonProperty("wheelBase")]
    public string WheelBase { get; set; }

    [JsonProperty("wbdoorderCreatedDate")]
    public DateTime? WbdoorderCreatedDate { get; set; }

    /// <summary>
    /// Fills BodySaleCode from the first three characters of Body, only when it is null or empty:
    /// Body "ABC123" gives "ABC". A null Body leaves it null, and a Body shorter than three
    /// characters makes the range slice throw.
    /// </summary>
    public void SetBodySaleCodeIfMissing()
    {
        if (string.IsNullOrEmpty(BodySaleCode))
        {
            BodySaleCode = Body?[..3];
        }
    }

    /// <summary>
    /// Orders print as CvosOrderReference, which is null when cvosOrderReference was absent.
    /// </summary>
    public override string ToString()
    {
        return CvosOrderReference;
    }
    /// <summary>
    /// Delegates the retail decision to WbdoTypeCodes using TypeCode.
    /// </summary>
    public bool IsRetailOrder => WbdoTypeCodes.IsRetailOrder(TypeCode);
    /// <summary>
    /// Matches the messages object, whose message key holds the array of entries.
    /// </summary>
    public class OrderListMessages
    {

        [JsonProperty("message")]
        public Message[] Message { get; set; }

        public override string ToString()
        {
            // Joins message values with line breaks; with no Message array there is no text.
            return Message == null ? null : Precision.Common.Extensions.StringJoin(Message.Select(x => x.Value?.ToString()),"\n");
        }
    }

    public class Message
    {
        [JsonProperty("value")]
        public string Value { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }
        [JsonProperty("source")]
        public string Source { get; set; }
        [JsonProperty("id")]
        public string Id { get; set; }
    }
    public class SvsamReasons
    {
        /// <summary>
        /// Without JsonProperty, Newtonsoft matches this by its property name, ignoring case.
        /// </summary>
        public Svsamreason[] SvsamReason { get; set; }

        public class Svsamreason
        {
            [JsonProperty("message")]
            public SvsamMessage Message { get; set; }
        }

        public class SvsamMessage
        {
            [JsonProperty("description")]
            public string Description { get; set; }

            [JsonProperty("feature")]
            public SvamFeature[] Features { get; set; }

            [JsonProperty("code")]
            public string Code { get; set; }
        }
        
        /// <summary>
        /// Both fields are read through StringOrNullJsonConverter rather than default string
        /// handling.
        /// </summary>
        public class SvamFeature
        {
            [JsonProperty("werscode")]
            [JsonConverter(typeof(StringOrNullJsonConverter))]
            public string Werscode { get; set; }

            [JsonProperty("description")]
            [JsonConverter(typeof(StringOrNullJsonConverter))]
            public string Description { get; set; }
        }
    }
}
