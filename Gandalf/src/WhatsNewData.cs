/*
 * Deserialized What's New content: JsonProperty lets the private setters be filled, items default
 * to an empty array, and BaseWhatsNewRepository sets SavedVersions after loading.
 */
using System.Collections.Generic;
using Gandalf.Features.WhatsNew.Data;
using Newtonsoft.Json;

namespace Gandalf
{
    public class WhatsNewData
    {
        [JsonProperty]
        public bool ForceWhatsNew { get; private set; }
        
        public List<string> SavedVersions { get; set; }
        
        [JsonProperty]
        public WhatsNewItemData[] WhatsNewItems { get; private set; } = new WhatsNewItemData[]{};
    }
}
