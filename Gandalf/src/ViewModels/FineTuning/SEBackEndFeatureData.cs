/*
 * Shapes for Newtonsoft.Json deserialization: a root holding a list of features, each feature
 * holding named values, and each value holding a display-name key and a list of value keys. The
 * lists start out empty, so a JSON document that omits an array leaves an empty list rather than
 * null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Gandalf.ViewModels.FineTuning
{
    public class SEFeatureDAO
    {
        [JsonProperty("featureNameKey")]
        public string FeatureNameKey;

        [JsonProperty("featureName")]
        public string FeatureName;

        [JsonProperty("values")]
        public List<SEFeatureValueDAO> Values { get; set; } = new List<SEFeatureValueDAO>();
    }

    public class SEFeaturesDAO
    {
        [JsonProperty("features")]
        public List<SEFeatureDAO> Features { get; set; } = new List<SEFeatureDAO>();
    }

    public class SEFeatureValueDAO
    {
        [JsonProperty("displayNameKey")]
        public string DisplayNameKey { get; set; }

        /// <summary>
        /// This public field also reads the JSON key "values", the same key SEFeatureDAO.Values
        /// uses, but here it holds plain strings.
        /// </summary>
        [JsonProperty("values")]
        public List<string> ValueKeys = new List<string>();
    }
}
