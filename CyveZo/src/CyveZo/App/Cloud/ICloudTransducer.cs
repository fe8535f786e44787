using System.Threading.Tasks;
using CyveZo.XPlatform.CloudCommonData.Models;
using CyveZo.XPlatform.HardwareExtensions;

namespace CyveZo.App.Cloud
{
    /// <summary>
    /// Transducer (receiver) details of the user's hearing instruments.
    /// </summary>
    public interface ICloudTransducer
    {
        /// <summary>
        /// Sends the receiver read from the instrument; true when the cloud took it.
        /// </summary>
        Task<bool> SaveTransducerDetailsAsync(ReceiverInEarParseResult receiverData, HearingInstrumentDataModel hearingInstrument);
    }
}
