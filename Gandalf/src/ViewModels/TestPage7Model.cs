/*
 * Carries the six per-side text values edited on the test page, serialized to and from one JSON
 * setting, and a pair naming a side and field for apply-error messages.
 */
using Newtonsoft.Json;
using CyveZo.App.Model;

namespace Gandalf.ViewModels
{
    internal class TestPage7Model 
    {
        /// <summary>
        /// Kept out of JSON; true if any field is non-null, so empty strings still count as values.
        /// </summary>
        [JsonIgnore]
        public bool HasValues =>
            LeftDeviceName != null ||
            LeftFirmware != null ||
            LeftPrivateLabelId != null ||
            RightDeviceName != null ||
            RightFirmware != null ||
            RightPrivateLabelId != null;

        public string LeftDeviceName { get; set; }
        public string LeftFirmware { get; set; }
        public string LeftPrivateLabelId { get; set; }
        public string RightDeviceName { get; set; }
        public string RightFirmware { get; set; }
        public string RightPrivateLabelId { get; set; }
    }

    internal class SideAndNamePair
    {
        public SideAndNamePair(HearingInstrumentSide side, string name)
        {
            Side = side;
            Name = name;
        }
        public HearingInstrumentSide Side { get; set;}
        public string Name { get; set;}
    }
}
