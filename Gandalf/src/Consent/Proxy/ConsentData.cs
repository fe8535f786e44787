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
        protected override string DataSubfolder { get => dataSubFolder; set => dataSubFolder = value; }

        internal ConsentInfo RetrieveAndInitializeConsentInfo()
        {
            string data = CreateAndInitializeConsentInfoData();
            var res = DefaultSerializer.Deserialize<ConsentInfo>(data);

            return res;
        }

        string CreateAndInitializeConsentInfoData()
        {
            string consentData = Resources.Consent.consentinfo;

            return consentData;
        }
    }
}
