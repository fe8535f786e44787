namespace GN.Fitting.DeviceStorage.PatientConsentSpace
{
    /// <summary>
    /// The consent data the fitting stored in the instrument: which store and which hearing care
    /// professional the user's consent was given to.
    /// </summary>
    public class PatientConsentStorageSpace
    {
        public PatientConsentStorageSpace(string storeId, string hcpId)
        {
            StoreId = storeId;
            HcpId = hcpId;
        }

        public string StoreId { get; }

        public string HcpId { get; }
    }
}
