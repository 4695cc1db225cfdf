using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Precision.Common.HttpClients.Wbdo
{
    /// <summary>
    /// Marked obsolete with error set to true, so any code that references this type fails to
    /// compile. It is kept only as a record of the contract.
    /// </summary>
    [Obsolete("No longer in use", true)]
    public class UpdateConfigResponse
    {
        [JsonProperty(PropertyName = "stateId")]
        public string StateId;

        [JsonProperty("conflict")]
        public Conflict Conflicts;

        /// <summary>
        /// Additional features.
        /// </summary>
        [JsonProperty(PropertyName = "adnl")]
        public Dictionary<string, LanromexFeatureCollection<LanromexFeature>> _Additional;

        /// <summary>
        /// Accessories features.
        /// </summary>
        [JsonProperty(PropertyName = "acrs")]
        public Dictionary<string, LanromexFeatureCollection<LanromexFeature>> _Accessories;

        /// <summary>
        /// EquipmentGroup features.
        /// </summary>
        [JsonProperty(PropertyName = "eqGr")]
        public Dictionary<string, LanromexFeatureCollection<LanromexFeature>> _EquipmentGroups;

        /// <summary>
        /// FreeStanding Option features.
        /// </summary>
        [JsonProperty(PropertyName = "frOp")]
        public Dictionary<string, LanromexFeatureCollection<LanromexFeature>> _FreeStandingOptions;

        /// <summary>
        /// FreeStanding Packages features.
        /// </summary>
        [JsonProperty(PropertyName = "frPkg")]
        public Dictionary<string, LanromexFeatureCollection<LanromexFeature>> _FreeStandingPackages;

        /// <summary>
        /// Fleet Option features.
        /// </summary>
        [JsonProperty(PropertyName = "fltOp")]
        public Dictionary<string, LanromexFeatureCollection<LanromexFeature>> _FleetOptions;

        /// <summary>
        /// Paint features.
        /// </summary>
        [JsonProperty(PropertyName = "pt")]
        public LanromexFeatureCollection<LanromexFeature> _Paint;

        /// <summary>
        /// Trim features.
        /// </summary>
        [JsonProperty(PropertyName = "tr")]
        public LanromexFeatureCollection<LanromexFeature> _Trim;

        /// <summary>
        /// TwoTone Paint features.
        /// </summary>
        [JsonProperty(PropertyName = "ttb")]
        public LanromexFeatureCollection<LanromexFeature> _TuTonePaint;

        /// <summary>
        /// TwoTone Trim features.
        /// </summary>
        [JsonProperty(PropertyName = "tta")]
        public LanromexFeatureCollection<LanromexFeature> _TTA;

        /// <summary>
        /// Quick Order Package.
        /// </summary>
        [JsonProperty(PropertyName = "rf")]
        public LanromexFeatureCollection<LanromexFeature> _RF;

        /// <summary>
        /// Equipment Group Features has no group level information <see cref="ConfigurationData.Package"/>.
        /// </summary>
        public IEnumerable<LanromexFeature> EquipmentGroups => _EquipmentGroups.Values.SelectMany(x => x.Features);

        /// <summary>
        /// Freestanding Features has no group level information <see cref="ConfigurationData.Package"/>
        /// </summary>
        public IEnumerable<LanromexFeature> FreeStandingOptions => _FreeStandingOptions.Values.SelectMany(x => x.Features);

        /// <summary>
        /// Freestanding Features has no group level information <see cref="ConfigurationData.Package"/>
        /// </summary>
        public IEnumerable<LanromexFeature> FreeStandingPackages => _FreeStandingPackages.Values.SelectMany(x => x.Features);

        /// <summary>
        /// Fleet Features has no group level information <see cref="ConfigurationData.Package"/>
        /// </summary>
        public IEnumerable<LanromexFeature> FleetOptions => _FleetOptions.Values.SelectMany(x => x.Features);

        /// <summary>
        /// Paint/Exterior Features has no group level information <see cref="ConfigurationData.Package"/>
        /// </summary>
        public IEnumerable<LanromexFeature> Paint => _Paint.Features?.Union(_TuTonePaint?.Features ?? []);

        /// <summary>
        /// Trim/Interior Features has no group level information <see cref="ConfigurationData.Package"/>
        /// </summary>
        public IEnumerable<LanromexFeature> Trim => _Trim.Features;

        /// <summary>
        /// Additional has Category level information NAEU Configuration <see cref="ConfigurationData.Package"/>.
        /// </summary>
        public IEnumerable<LanromexFeature> Additional => _Additional.Values.SelectMany(x => x.Features);

        /// <summary>
        /// Accessories carry category level information like Additional, and ApplyCatalogId does
        /// not apply a catalog ID to them.
        /// </summary>
        public IEnumerable<LanromexFeature> Accessories => _Accessories.Values.SelectMany(x => x.Features);

        /// <summary>
        /// Stamps the catalog ID onto every grouped feature except Additional, Accessories, _RF and
        /// _TTA. Union compares features by equality, so a feature that appears in two groups is
        /// visited only once. If any of the backing collections is null, the enumeration throws.
        /// </summary>
        public void ApplyCatalogId(string id)
        {
            // Paint unions _TuTonePaint.Features and allows _TuTonePaint itself to be null, but
            // _Paint must be non-null.
            foreach (ILanromexFeature feature in EquipmentGroups.Union<ILanromexFeature>(FreeStandingOptions).Union(FreeStandingPackages).Union(FleetOptions).Union(Paint).Union(Trim))
            {
                feature.CatalogId = id;
            }
        }
    }
}
