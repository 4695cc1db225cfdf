/*
 * Holds a Wbdo order configuration read with Newtonsoft.Json, with most option groups passed
 * through custom converters into feature lists. The top-bar features are not stored as JSON
 * fields. GetTopBarFeatures picks them out of TopBarFeatures by category id on first use and
 * caches them. It tries the short ids first and switches to the alternate id set when that finds
 * no body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Precision.Common.HttpClients.JSONConverters;

namespace Precision.Common.HttpClients.Wbdo;

public class OrderConfiguration
{
    [JsonProperty("stateId")]
    public string StateId;
    [JsonProperty("conflict")]
    public ConflictCollection Conflicts;
    [JsonProperty("notValidCache")]
    public bool NotValidCache;

    [JsonProperty("marketingView")]
    public string? MarketingView { get; set; }

    [JsonProperty("baseFeatuers")]
    public List<BaseFeature> BaseFeatures = new();
    
    [JsonProperty("topbarFeatuers")]
    public List<Feature> TopBarFeatures = new();
    
    /// <summary>
    /// Each of these shortcut properties goes through GetTopBarFeatures, so whichever is read first
    /// fixes the cached selection for all of them.
    /// </summary>
    [JsonIgnore]
    public BaseFeature Body => GetTopBarFeatures().Body;
    
    [JsonIgnore]
    public BaseFeature MarketOffer => GetTopBarFeatures().MarketOffer;

    [JsonIgnore]
    public BaseFeature Engine => GetTopBarFeatures().Engine;

    [JsonIgnore]
    public BaseFeature Transmission => GetTopBarFeatures().Transmission;

    [JsonIgnore]
    public BaseFeature Wheelbase => GetTopBarFeatures().Wheelbase;

    [JsonIgnore]
    public BaseFeature Catalog => GetTopBarFeatures().Catalog;

    /// <summary>
    /// A null value is left out when serializing. It also feeds MarketOffer: always in the short-id
    /// mapping, and in the alternate mapping when no YZP feature exists.
    /// </summary>
    [JsonProperty("selectedEntity", DefaultValueHandling = DefaultValueHandling.Ignore)]
    public BaseFeature SelectedEntity;

    [JsonProperty("adnl")]
    [JsonConverter(typeof(FeatureDictionaryConverter))]
    public List<Feature> Additional = new();
    
    [JsonProperty("acrs")]
    [JsonConverter(typeof(FeatureDictionaryConverter))]
      
    public List<Feature> acrs = new();
    
    [JsonProperty("eqGr")]
    [JsonConverter(typeof(FeatureDictionaryConverter))]
    public List<Feature> EquipmentGroupOptions = new();

    [JsonProperty("pepCode")]
    [JsonConverter(typeof(FeatureListConverter))]
    public List<Feature> Pep = new();

	[JsonProperty("frOp")]
	[JsonConverter(typeof(FeatureDictionaryConverter))]
	public List<Feature> FreeStandingOptions = new();

	[JsonProperty("frPkg")]
	[JsonConverter(typeof(FeatureDictionaryConverter))]
	public List<Feature> FreeStandingPackages = new();

    [JsonProperty("fltOp")]
    [JsonConverter(typeof(FeatureDictionaryConverter))]
    public List<Feature> FleetOptions = new();
    
    [JsonProperty("pt")]
    [JsonConverter(typeof(FeatureListConverter))]
    public List<Feature> Paints = new();

    [JsonProperty("tr")]
    [JsonConverter(typeof(FeatureListConverter))]
    public List<Feature> Trims = new();

    [JsonProperty("ttb")]
    [JsonConverter(typeof(FeatureListConverter))]
    public List<Feature> TuToneA = new();

    [JsonProperty("tta")]
    [JsonConverter(typeof(FeatureListConverter))]
    public List<Feature> TuToneB = new();

    [JsonProperty("orderCreatedWithFeatuers")]
    public Dictionary<string, string> OrderCreatedWithFeatures = new();

    [JsonProperty("includedPackages")]
    public Feature[] IncludedPackages = Array.Empty<Feature>();

    [JsonProperty("selAndincludedFeaturesMap")]
    public Dictionary<string, string> SelectedAndIncludedFeaturesMap = new();
    
    [JsonProperty("selectedFeatuers")]
    public List<BaseFeature> SelectedFeatures = new();

    [JsonProperty("constraintFeatures")]
    public Dictionary<string,string> ConstraintFeatures = new();
    
    /// <summary>
    /// Returns the first top-bar feature whose CatagoryId matches ignoring case, or null when none
    /// does; both top-bar mappings use that null to detect absence.
    /// </summary>
    public BaseFeature GetTopBarFeature(string CategoryId)
    {
        return TopBarFeatures.FirstOrDefault(x => x.CatagoryId.Equals(CategoryId, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Unlike GetTopBarFeature this compares with ==, so the match is case-sensitive.
    /// </summary>
    public bool HasTopBarFeature(string CategoryId)
    {
        return TopBarFeatures.Any(x => x.CatagoryId == CategoryId);
    }

    /// <summary>
    /// False when Conflicts is null as well as when it holds no additions or subtractions.
    /// </summary>
    [JsonIgnore]
    public bool HasConflicts
    {
        get
        {
            return Conflicts?.HasConflicts ?? false;
        }
    }

    /// <summary>
    /// Once set it is never recomputed, so later edits to TopBarFeatures or SelectedEntity do not
    /// show up in Body, Engine and the rest.
    /// </summary>
    private TopBarFeatures topBar;
    public TopBarFeatures GetTopBarFeatures()
    {
        // A null Body is taken to mean the response uses the alternate ids, and that second
        // mapping then replaces the whole first result, not just Body.
        if (topBar is null)
        {
            topBar = this.FeaturesFromCreateConfigResponse();
            if (topBar.Body is null) {
                topBar = this.FeaturesFromCreateEntityConfigResponse();
            }
        }
        return topBar;
    }
}

public class ConflictCollection
{
    [JsonProperty("additions")]
    public Dictionary<string,Conflict> Additions = new();
    [JsonProperty("subtractions")]
    public Dictionary<string,Conflict> Subtractions = new();
    
    /// <summary>
    /// True as soon as either dictionary has one entry; a null dictionary counts as empty.
    /// </summary>
    public bool HasConflicts
    {
        get
        {
            return (Additions?.Count ?? 0) > 0 || (Subtractions?.Count ?? 0) > 0;
        }
    }
}

public class Conflict
{
    [JsonProperty("id")]
    public string WbdoId;
    [JsonProperty("desc")]
    public string Desc;
    [JsonProperty("groupId")]
    public string CategoryId;
    [JsonProperty("sector")]
    public string Family;
}

/// <summary>
/// Filled by the OrderConfigExtensions mappings; a slot whose category id is absent stays null.
/// </summary>
public class TopBarFeatures
{
    public BaseFeature Body;
    public BaseFeature MarketOffer;
    public BaseFeature Engine;
    public BaseFeature Transmission;
    public BaseFeature Wheelbase;
    public BaseFeature Catalog;
    public BaseFeature Pep;
}

public class ConstrainedFeature
{
}

public static class OrderConfigExtensions
{
    /// <summary>
    /// MarketOffer falls back to SelectedEntity when no YZP feature exists, and Wheelbase tries A2W
    /// before AA5, so a response carrying both yields the A2W one.
    /// </summary>
    public static TopBarFeatures FeaturesFromCreateEntityConfigResponse(this OrderConfiguration response) => 
        new TopBarFeatures()
            {
                Body = response.GetTopBarFeature("YZU"), 
                MarketOffer = response.GetTopBarFeature("YZP") ?? response.SelectedEntity,
                Engine = response.GetTopBarFeature("EN-"),
                Transmission = response.GetTopBarFeature("TR-"),
                Wheelbase = response.GetTopBarFeature("A2W") ?? response.GetTopBarFeature("AA5"),
                Catalog = response.GetTopBarFeature("YZS")
            };

    /// <summary>
    /// Sets no Catalog, so Catalog is null whenever this mapping is the one kept.
    /// </summary>
    public static TopBarFeatures FeaturesFromCreateConfigResponse(this OrderConfiguration response) => 
        new TopBarFeatures()
            {
                Body = response.GetTopBarFeature("bd"),
                MarketOffer = response.SelectedEntity,
                Engine = response.GetTopBarFeature("eng"),
                Transmission = response.GetTopBarFeature("tx"),
                Wheelbase = response.GetTopBarFeature("wb")
            };
}
