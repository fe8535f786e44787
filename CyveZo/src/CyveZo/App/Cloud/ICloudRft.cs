using System.Collections.Generic;
using System.Threading.Tasks;
using CyveZo.XPlatform.CloudCommonData.Models;

namespace CyveZo.App.Cloud
{
    /// <summary>
    /// Remote fine tunings (RFT) sent by the hearing care professional.
    /// </summary>
    public interface ICloudRft
    {
        Task<List<RFXInfo>> GetRFTDataItemsAsync();

        Task<RFXDataInfo> GetRFTDataAsync(string rftId);

        Task SetRFTStatusAsync(string rftId, RFTStatus status);

        Task<bool> CanPerfromROSOnGivenHi(HearingInstrumentDataModel hearingInstrument);
    }
}
