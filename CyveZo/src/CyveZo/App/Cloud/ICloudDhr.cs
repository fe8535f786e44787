using System.Threading.Tasks;
using CyveZo.App.Model;

namespace CyveZo.App.Cloud
{
    /// <summary>
    /// Device history records (DHR) of the hearing instruments.
    /// </summary>
    public interface ICloudDhr
    {
        Task SendDeviceHistoryRecordsAsync(IHearingInstrument hearingInstrument);
    }
}
