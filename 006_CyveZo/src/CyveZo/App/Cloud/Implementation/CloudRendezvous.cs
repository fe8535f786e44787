using System.Linq;
using System.Threading.Tasks;
using CyveZo.XPlatform.CloudAgent.BackendModels;
using CyveZo.XPlatform.CloudCommonData;
using CyveZo.XPlatform.CloudCommonData.ModelData;
using CyveZo.App.Cloud.Base;
using CyveZo.App.Cloud.Connection;

namespace CyveZo.App.Cloud.Implementation
{
    /// <summary>
    /// The live assistance part of the cloud manager: the sessions a hearing care professional
    /// opened with the phone, and the app's answers to them.
    /// </summary>
    internal class CloudRendezvous : CloudServiceBase, ICloudRendezvous
    {
        private readonly CloudRegister _register;

        internal CloudRendezvous(CloudConnection connection, CloudRegister register)
            : base(connection)
        {
            _register = register;
        }

        public Task<TeleAudiologySessionStatus> GetLiveAssistanceSessionStatusAsync(string sessionId)
        {
            var session = Connection.Backend.GetLiveSession(sessionId);
            var status = new TeleAudiologySessionStatus
            {
                SessionId = sessionId,
                FSWConnectionStatus = session == null || session.IsEnded
                    ? TAFSWConnectionStatus.Disconnected
                    : CloudConnection.Parse(session.ProfessionalStatus, TAFSWConnectionStatus.Unknown),
                PatientConnectionStatus = CloudConnection.Parse(session?.PatientStatus, TAAppConnectionStatus.Unknown),
                RejectedReason = session?.RejectedReason == null ? null : CloudConnection.Parse(session.RejectedReason, TAAppRejectedReasonCode.SYSTEM_ERROR),
            };

            return Task.FromResult(status);
        }

        public Task<string> GetLiveAssistanceStatusAsString(string rightHiId, string rightBtAddress, string leftHiId, string leftBtAddress)
        {
            var registered = Connection.RegisteredInstrumentIds();
            var instruments = new[] { rightHiId, leftHiId }.Where(i => !string.IsNullOrEmpty(i)).ToList();
            var enabled = _register.IsTeleAudiologyEnabled && instruments.Count > 0 && instruments.All(registered.Contains);
            return Task.FromResult(enabled.ToString());
        }

        public Task<LiveAssistanceConnectionEventResponse> NotifyLiveAssistanceConnectionEventAsync(string sessionId, TAAppConnectionStatus status, TAAppRejectedReasonCode? reasonCode = null)
        {
            var allowed = Connection.Backend.ReportLiveSessionEvent(sessionId, status.ToString(), reasonCode?.ToString());
            return Task.FromResult(new LiveAssistanceConnectionEventResponse { IsEventAllowed = allowed });
        }
    }
}
