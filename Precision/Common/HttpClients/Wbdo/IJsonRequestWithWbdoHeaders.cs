/*
 * Declares the change-configuration request and a generic response collection. The request extends
 * the create request with added and removed feature ids and two selection flags. The collection
 * reads a JSON object of features keyed by string.
 */
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Polly;
using Polly.Retry;
using Polly.Timeout;
using Precision.Common.Data;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;

namespace Precision.Common.HttpClients.Wbdo;

public class ChangeConfigRequest : CreateConfigRequest, IConfigRequest
{

    public ChangeConfigRequest() : base([])
    {

    }

    /// <summary>
    /// Left out of the JSON while null; ReplacePrimaryFeature fills both this field and
    /// RemovedFeature.
    /// </summary>
    [JsonProperty("addedFeature", NullValueHandling = NullValueHandling.Ignore)]
    public string AddedFeature;

    [JsonProperty("removedFeature", NullValueHandling = NullValueHandling.Ignore)]
    public string RemovedFeature;

    /// <summary>
    /// Both flags default to true and are omitted only when set to null.
    /// </summary>
    [JsonProperty("exculdedSelection", NullValueHandling = NullValueHandling.Ignore)]
    public bool? ExcludedSelection = true;

    [JsonProperty("retainSelectionFlag", NullValueHandling = NullValueHandling.Ignore)]
    public bool? RetainSelectionFlag = true;

}

#region Response Classes

public class LanromexFeatureCollection<T> where T : ILanromexFeature
{
    public string Id;
    public string Desc;
    public string Type;

    [JsonProperty(PropertyName = "Features")]
    public Dictionary<string, T> _FeatureDictionary;

    [JsonIgnore]
    public IEnumerable<T> Features => _FeatureDictionary?.Values.ToArray() ?? [];
}

#endregion
