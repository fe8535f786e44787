using CyveZo.XPlatform.CloudCommonData;

namespace CyveZo.XPlatform.CloudAgentMobile.Models
{
    /// <summary>
    /// A consent document and the phone's answer to it.
    /// </summary>
    public class ConsentModel
    {
        public string ConsentID { get; set; }
        public int Version { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public ConsentStatus Status { get; set; }
    }
}
