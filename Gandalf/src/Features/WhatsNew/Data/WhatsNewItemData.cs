/*
 * Holds one what's-new entry read from JSON, where [JsonProperty] lets Newtonsoft fill the private
 * setters and MinimumOSVersionSupport stays empty when absent.
 */
using Newtonsoft.Json;

namespace Gandalf.Features.WhatsNew.Data
{
    public class WhatsNewItemData
    {
        [JsonProperty] public string HeaderResource { get; private set; } = null!;

        [JsonProperty] public string BodyResource { get; private set; } = null!;

        [JsonProperty] public string Image { get; private set; } = null!;

        [JsonProperty] public string? Movie { get; private set; }

        [JsonProperty] public string MinimumOSVersionSupport { get; private set; } = string.Empty;
    }
}
