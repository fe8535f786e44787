using System.Threading.Tasks;
using CyveZo.App.Model;

namespace CyveZo.App.Cloud
{
    /// <summary>
    /// Activities of daily living (ADL) data logged by the hearing instruments.
    /// </summary>
    public interface ICloudAdl
    {
        /// <summary>
        /// Sends the usage data of each instrument (the two arrays pair by index).
        /// </summary>
        Task SendADLInfoAsync(IHearingInstrument[] hearingInstruments, ADLInfo[] adlInfos);
    }
}
