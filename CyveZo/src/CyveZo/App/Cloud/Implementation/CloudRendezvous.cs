/*
 * Reports and updates live assistance sessions by asking the backend through the shared
 * connection. Session status is built from the backend session record, with its text fields parsed
 * into enums and fallbacks passed for missing or unrecognised values. The availability check
 * depends on the registration part's TeleAudiology flag and the registered instrument ids.
 * Connection events go to the backend, whose answer says whether the event is allowed.
 */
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
        /// <summary>
        /// Read only for IsTeleAudiologyEnabled.
        /// </summary>
        private readonly CloudRegister _register;

        internal CloudRendezvous(CloudConnection connection, CloudRegister register)
            : base(connection)
        {
            _register = register;
        }

        public async Task<TeleAudiologySessionStatus> GetLiveAssistanceSessionStatusAsync(string sessionId)
        {
            // The session may be null; each field below handles that case.
            var session = await Connection.Call(backend => backend.GetLiveSession(sessionId));
            // A missing or ended session gives Disconnected for the professional side; otherwise
            // the stored text is parsed with Unknown as the fallback. RejectedReason stays null
            // when none is stored, and SYSTEM_ERROR is the fallback passed for stored text.
            var status = new TeleAudiologySessionStatus
            {
                SessionId = sessionId,
                FSWConnectionStatus = session == null || session.IsEnded
                    ? TAFSWConnectionStatus.Disconnected
                    : CloudConnection.Parse(session.ProfessionalStatus, TAFSWConnectionStatus.Unknown),
                PatientConnectionStatus = CloudConnection.Parse(session?.PatientStatus, TAAppConnectionStatus.Unknown),
                RejectedReason = session?.RejectedReason == null ? null : CloudConnection.Parse(session.RejectedReason, TAAppRejectedReasonCode.SYSTEM_ERROR),
            };

            return status;
        }

        public async Task<string> GetLiveAssistanceStatusAsString(string rightHiId, string rightBtAddress, string leftHiId, string leftBtAddress)
        {
            // Null or empty ids are dropped, so only the sides that are present are checked.
            var instruments = new[] { rightHiId, leftHiId }.Where(i => !string.IsNullOrEmpty(i)).ToList();
            var enabled = await Connection.Call(backend =>
            {
                var registered = Connection.RegisteredInstrumentIds();
                // True only if TeleAudiology is enabled, at least one id was given and every given
                // id is registered; e.g. a registered right id with an empty left gives true,
                // while both empty gives false.
                return _register.IsTeleAudiologyEnabled && instruments.Count > 0 && instruments.All(registered.Contains);
            });
            // Returned as the text of the boolean, "True" or "False".
            return enabled.ToString();
        }

        public async Task<LiveAssistanceConnectionEventResponse> NotifyLiveAssistanceConnectionEventAsync(string sessionId, TAAppConnectionStatus status, TAAppRejectedReasonCode? reasonCode = null)
        {
            // Status and reason travel as their enum names; a missing reason stays null.
            var allowed = await Connection.Call(backend => backend.ReportLiveSessionEvent(sessionId, status.ToString(), reasonCode?.ToString()));
            return new LiveAssistanceConnectionEventResponse { IsEventAllowed = allowed };
        }
    }
}
