using System;
using Gandalf.ViewModels.Common.Pages;
using Gandalf.Classes;
using CyveZo.App.Model;
using Newtonsoft.Json;

namespace Gandalf.Consent
{
    #region Class Declaration

    /// <summary>
    /// Consent specific flow instance used to keep navigation state
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ConsentFlow : PageViewModelNavigationStateBase, ICacheItem
    {
        /// <summary>
        /// Gets or sets consent id
        /// </summary>
        [JsonProperty]
        public string ConsentId { get; set; }

        /// <summary>
        /// Gets or sets consent formation time
        /// </summary>
        [JsonProperty]
        public DateTimeOffset CreatedDate { get; set; }

        #region Interface implementations

        #region ICacheItem Implement

        /// <summary>
        /// Gets or sets Cached Consent information
        /// </summary>
        public IConsentContext Consent { get; set; }

        /// <summary>
        /// Indicated if the Consent was a new one. Otherwise, it is an existing one.
        /// </summary>
        public bool IsNew { get; set; }

        #endregion

        #endregion Interface implementations
    }
    #endregion Class Declaration
}
