/*
 * Holds one feature entry read from JSON, mapping the keys title, background, value and icon onto
 * string properties through Newtonsoft.Json. No value is parsed here.
 */
using Newtonsoft.Json;

namespace Gandalf.ViewModels.FineTuning.DAO
{
    public class TSGFeatureDAO
    {
        [JsonProperty("title")]
        public string TitleKey { get; set; }

        [JsonProperty("background")]
        public string Background { get; set; }

        [JsonProperty("value")]
        public string Value { get; set; }

        [JsonProperty("icon")]
        public string IconName { get; set; }
    }
}
