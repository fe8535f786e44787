using CyveZo.XPlatform.CloudCommonData;
using System;
using System.Collections.Generic;

namespace CyveZo.App.Model.Consent
{
    /// <summary>
    /// A consent document (its version, text and checkboxes) and, once answered, the user's answer.
    /// </summary>
    public class ConsentInfo
    {
        public string Id { get; set; }

        public int Version { get; set; }

        public string Origin { get; set; }

        public string Title { get; set; }

        public string BodyHtml { get; set; }

        public ConsentStatus Status { get; set; } = ConsentStatus.Unknown;

        /// <summary>
        /// True when the cloud holds a newer version of the document than the one the user answered.
        /// </summary>
        public bool IsNewVersionAvailable { get; set; }

        public bool IsConsentGiven { get; set; }

        public DateTime? ConsentDate { get; set; }

        public List<ConsentCheckboxInfo> Checkboxes { get; set; } = new List<ConsentCheckboxInfo>();
    }
}
