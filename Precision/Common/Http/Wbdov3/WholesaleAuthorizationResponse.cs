/*
 * Data shapes that Newtonsoft.Json fills from a wholesale authorization payload: the user record,
 * the available sales codes, and a list of per-sales-code permission flags. Each JsonProperty
 * attribute binds a camelCase JSON key to its PascalCase property. Keys missing from the JSON
 * leave strings and arrays null and flags false.
 */
using System.Diagnostics.CodeAnalysis;

namespace Precision.Common.Http.Wbdov3;

[ExcludeFromCodeCoverage]
public class WholesaleAuthorizationResponse
{
    [Newtonsoft.Json.JsonProperty("userInfo")]
    public UserInfo UserInfo { get; set; }

    [Newtonsoft.Json.JsonProperty("salesCodes")]
    public SalesCode[] SalesCodes { get; set; }

    [Newtonsoft.Json.JsonProperty("permissions")]
    public Permission[] Permissions { get; set; }
}

[ExcludeFromCodeCoverage]
public class Permission
{
    /// <summary>
    /// A plain string. Nothing in these types ties it to an entry in SalesCodes, so any matching
    /// against SalesCode.Code is up to the caller.
    /// </summary>
    [Newtonsoft.Json.JsonProperty("salesCode")]
    public string SalesCode { get; set; }

    [Newtonsoft.Json.JsonProperty("viewWholesale")]
    public bool ViewWholesale { get; set; }

    [Newtonsoft.Json.JsonProperty("saveWholesale")]
    public bool SaveWholesale { get; set; }

    [Newtonsoft.Json.JsonProperty("commitWholesale")]
    public bool CommitWholesale { get; set; }

    [Newtonsoft.Json.JsonProperty("somsWholesale")]
    public bool SomsWholesale { get; set; }
}

[ExcludeFromCodeCoverage]
public class SalesCode
{
    [Newtonsoft.Json.JsonProperty("code")]
    public string Code { get; set; }

    [Newtonsoft.Json.JsonProperty("name")]
    public string Name { get; set; }
}

[ExcludeFromCodeCoverage]
public class UserInfo
{
    [Newtonsoft.Json.JsonProperty("id")]
    public string Id { get; set; }

    [Newtonsoft.Json.JsonProperty("firstName")]
    public string FirstName { get; set; }

    [Newtonsoft.Json.JsonProperty("lastName")]
    public string LastName { get; set; }

    [Newtonsoft.Json.JsonProperty("siteCode")]
    public string SiteCode { get; set; }
}
