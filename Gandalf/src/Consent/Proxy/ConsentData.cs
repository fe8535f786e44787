/*
 * Supplies test ConsentInfo by reading the embedded consent resource text and deserializing it
 * with DefaultSerializer.
 */
using Resources;

namespace Gandalf.Consent.Proxy
{
    using CyveZo.App.Model;
    using CyveZo.App.Model.Consent;

    /// <summary>
    /// Test data that loads ConsentInfo from an embedded resource file.
    /// </summary>
    internal class ConsentData : DataFileTestBase
    {
        string dataSubFolder = "Consent";
        /// <summary>
        /// The base class sees the subfolder through this override, which defaults to "Consent" but
        /// can be reassigned.
        /// </summary>
        protected override string DataSubfolder { get => dataSubFolder; set => dataSubFolder = value; }

        internal ConsentInfo RetrieveAndInitializeConsentInfo()
        {
            string data = CreateAndInitializeConsentInfoData();
            return DefaultSerializer.Deserialize<ConsentInfo>(data);
        }

        string CreateAndInitializeConsentInfoData()
        {
            // The text comes straight from the compiled resource class, not from a path built with
            // DataSubfolder.
            return Resources.Consent.consentinfo;
        }
    }
}
