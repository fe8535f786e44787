/*
 * Contract for live assistance sessions. It covers reading a session's status, and reading the
 * live assistance status for a right and left instrument by HI id and Bluetooth address. It also
 * covers reporting the app's connection events, with an optional rejection reason.
 */
using System.Threading.Tasks;
using CyveZo.XPlatform.CloudAgent.BackendModels;
using CyveZo.XPlatform.CloudCommonData;
using CyveZo.XPlatform.CloudCommonData.ModelData;

namespace CyveZo.App.Cloud
{
    /// <summary>
    /// Live assistance sessions (video calls with the hearing care professional).
    /// </summary>
    public interface ICloudRendezvous
    {
        Task<TeleAudiologySessionStatus> GetLiveAssistanceSessionStatusAsync(string sessionId);

        Task<string> GetLiveAssistanceStatusAsString(string rightHiId, string rightBtAddress, string leftHiId, string leftBtAddress);

        Task<LiveAssistanceConnectionEventResponse> NotifyLiveAssistanceConnectionEventAsync(string sessionId, TAAppConnectionStatus status, TAAppRejectedReasonCode? reasonCode = null);
    }
}
