/*
 * Reports the stages of an incoming call to the cloud rendezvous service and reads a session's
 * status. Each report first checks bypass conditions: suspended rendezvous, a placeholder call,
 * and per-session in-memory history of what was already reported or cancelled. Accepted and
 * rejected reports are recorded in history before the cloud call, so a later conflicting report
 * for that session is skipped. Outside callers record cancellations through
 * UpdateCancellationHistory. Every log line shortens session ids, and each cloud call is timed in
 * milliseconds.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CyveZo.App.Cloud;
using CyveZo.App.Common.Logging;
using Microsoft.Maui.Devices;
using CyveZo.XPlatform.CloudCommonData;
using CyveZo.XPlatform.CloudCommonData.ModelData;

namespace Gandalf.Managers.VoipManager
{
    public class VoipCloudWrapper : IVoipCloudWrapper
    {
        private static readonly ILogger logger = LogProvider.LogManager.GetLogger<VoipCloudWrapper>();

        private readonly ICloudManager _cloudManager;
        private readonly IVoipManager _voipManager;

        /// <summary>
        /// Session ids already reported or cancelled. Lookups use a linear Contains, and this class
        /// only ever adds entries.
        /// </summary>
        private List<string> _callRejectedHistory = new List<string>();
        private List<string> _callAcceptedHistory = new List<string>();
        private List<string> _cancellationHistory = new List<string>();

        public VoipCloudWrapper(
            ICloudManager cloudManager,
            IVoipManager voipManager)
        {
            _cloudManager = cloudManager ?? throw new ArgumentNullException(nameof(cloudManager));
            _voipManager = voipManager ?? throw new ArgumentNullException(nameof(voipManager));
        }

        /// <summary>
        /// On Android this returns an empty status without contacting the cloud. Placeholder
        /// sessions also get an empty status.
        /// </summary>
        public async Task<TeleAudiologySessionStatus> GetSessionStatusAsync(string sessionId)
        {
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                return new TeleAudiologySessionStatus()
                {
                };
            }

            logger.Debug("Will get SESSION STATUS for sessionId = {0}",  Truncate(sessionId));

            if (VoipCallInfo.IsDummyCall(sessionId))
            {
                logger.Debug("Is DUMMY CALL => Do not get status for sessionId = {0}",  Truncate(sessionId));
                return new TeleAudiologySessionStatus();
            }

            var start = DateTime.Now;
            var sessionStatus = await _cloudManager.Rendezvous.GetLiveAssistanceSessionStatusAsync(sessionId);
            logger.Debug("Did get SESSION STATUS for sessionId = {0} in {1} ms, FSWConnectionStatus = {2}, PatientConnectionStatus = {3}, RejectedReason = {4}", 
                Truncate(sessionId), GetElapsed(start), sessionStatus.FSWConnectionStatus.ToString(), sessionStatus.PatientConnectionStatus.ToString(), sessionStatus.RejectedReason.ToString()); 
            return sessionStatus;
        }

        /// <summary>
        /// Returns true with no cloud call when rendezvous is suspended or acceptance was already
        /// reported, and false for a placeholder. Otherwise it sends the Accepted status and
        /// returns IsEventAllowed, or false for a null response. Exceptions from the cloud call are
        /// not caught here.
        /// </summary>
        public async Task<bool> ReportCallReceivedAsync(VoipCallInfo callInfo)
        {
            var sessionId = callInfo.Payload.SessionId;

            logger.Debug("Will report call RECEIVED for sessionId = {0}",  Truncate(sessionId));

            if (callInfo.SuspendRendezvousService)
            {
                logger.Debug("Rendezvous service is suspended => Do not report for sessionId = {0}",  Truncate(sessionId));
                return true; // bypass the rendezvous service
            }            

            if (VoipCallInfo.IsDummyCall(sessionId))
            {
                logger.Debug("Is DUMMY CALL => Do not report for sessionId = {0}",  Truncate(sessionId));
                return false;
            }

            if (DidReportCallAccepted(sessionId))
            {
                logger.Debug("Did already report call {0} for sessionId = {1}", "ACCEPTED", Truncate(sessionId));
                return true;
            }

            var start = DateTime.Now;
            var response = await _cloudManager.Rendezvous.NotifyLiveAssistanceConnectionEventAsync(sessionId, TAAppConnectionStatus.Accepted);
            logger.Debug("Did report call RECEIVED for sessionId = {0} in {1} ms, cloud responded {2}",  Truncate(sessionId), GetElapsed(start),  response == null || !response.IsEventAllowed ? "call is no longer active" : "call is still active");
            return response?.IsEventAllowed ?? false;
        }

        /// <summary>
        /// Sends AcceptedAudioVideo unless rendezvous is suspended (returns true), the call is a
        /// placeholder (false) or a cancellation was already recorded (false). A failing cloud call
        /// is logged and returns false.
        /// </summary>
        public async Task<bool> ReportCallAcceptedAsync(VoipCallInfo callInfo)
        {
            var sessionId = callInfo.Payload.SessionId;

            logger.Debug("Will report call ACCEPTED for sessionId = {0}",  Truncate(sessionId));

            if (callInfo.SuspendRendezvousService)
            {
                logger.Debug("Rendezvous service is suspended => Do not report for sessionId = {0}",  Truncate(sessionId));
                return true; // bypass the rendezvous service
            }

            if (VoipCallInfo.IsDummyCall(sessionId))
            {
                logger.Debug("Is DUMMY CALL => Do not report for sessionId = {0}",  Truncate(sessionId));
                return false;
            }

            if (DidReceiveCancellation(sessionId))
            {
                logger.Debug("Did already receive {0} for sessionId = {1}", "CANCELLATION", Truncate(sessionId));
                return false;
            }

            // Recorded before the request, so even if the request fails, later received or
            // rejected reports for this session are not sent.
            UpdateCallAcceptedHistory(sessionId);
            var start = DateTime.Now;
            try
            {
                var response = await _cloudManager.Rendezvous.NotifyLiveAssistanceConnectionEventAsync(sessionId, TAAppConnectionStatus.AcceptedAudioVideo);
                logger.Debug("Did report call ACCEPTED for sessionId = {0} in {1} ms, cloud responded {2}",  Truncate(sessionId), GetElapsed(start), response == null || !response.IsEventAllowed ? "call is no longer active" : "call is still active");
                return response?.IsEventAllowed ?? false;
            }
            catch (Exception e)
            {
                logger.Debug("Did not report to cloud, failed with Exception : {0}",e);
                return false;
            }
        }

        /// <summary>
        /// Sends Rejected with the reason code at most once per session. It sends nothing once
        /// acceptance or cancellation is recorded, for placeholders, or while rendezvous is
        /// suspended.
        /// </summary>
        public async Task ReportCallRejectedAsync(VoipCallInfo callInfo, TAAppRejectedReasonCode reasonCode)
        {
            var sessionId = callInfo.Payload.SessionId;

            logger.Debug("Will report call REJECTED, sessionId = {0}, reasonCode={1}",  Truncate(sessionId), reasonCode.ToString());

            if (DidReportCallRejected(sessionId) ||
                DidReportCallAccepted(sessionId) ||
                DidReceiveCancellation(sessionId) ||
                VoipCallInfo.IsDummyCall(sessionId) ||
                callInfo.SuspendRendezvousService)
            {
                // Re-checks the same conditions in the same order only to log the first one that
                // applied.
                if (DidReportCallRejected(sessionId))
                {
                    logger.Debug("Did already report call {0} for sessionId = {1}", "REJECTED", Truncate(sessionId));
                }
                else if (DidReportCallAccepted(sessionId))
                {
                    logger.Debug("Did already report call {0} for sessionId = {1}", "ACCEPTED", Truncate(sessionId));
                }
                else if (DidReceiveCancellation(sessionId))
                {
                    logger.Debug("Did already receive {0} for sessionId = {1}", "CANCELLATION", Truncate(sessionId));
                }
                else if (VoipCallInfo.IsDummyCall(sessionId))
                {
                    logger.Debug("Is DUMMY CALL => Do not report for sessionId = {0}",  Truncate(sessionId));
                }
                else if (callInfo.SuspendRendezvousService)
                {
                    logger.Debug("Rendezvous service is suspended => Do not report for sessionId = {0}",  Truncate(sessionId));
                }

                return;
            }

            // Recorded before the request, so a second call for this session returns early even
            // while the first is still awaiting the cloud.
            UpdateCallRejectedHistory(sessionId);

            var start = DateTime.Now;
            var response = await _cloudManager.Rendezvous.NotifyLiveAssistanceConnectionEventAsync(sessionId, TAAppConnectionStatus.Rejected, reasonCode);
            // The response is only logged. A null response leaves that log argument null.
            logger.Debug("Did report call REJECTED for {0} in {1} ms, cloud responded {2}",  Truncate(sessionId), GetElapsed(start), response?.IsEventAllowed.ToString());
        }

        private bool DidReportCallRejected(string sessionId)
        {
            return _callRejectedHistory.Contains(sessionId);
        }

        private bool DidReportCallAccepted(string sessionId)
        {
            return _callAcceptedHistory.Contains(sessionId);
        }

        private bool DidReceiveCancellation(string sessionId)
        {
            return _cancellationHistory.Contains(sessionId);
        }

        private void UpdateCallRejectedHistory(string sessionId)
        {
            _callRejectedHistory.Add(sessionId);
        }

        private void UpdateCallAcceptedHistory(string sessionId)
        {
            _callAcceptedHistory.Add(sessionId);
        }

        /// <summary>
        /// Public so the code handling a cancellation can mark the session. After that, accepted
        /// reports return false and rejected reports are skipped.
        /// </summary>
        public void UpdateCancellationHistory(string sessionId)
        {
            _cancellationHistory.Add(sessionId);
        }

        /// <summary>
        /// Wall-clock milliseconds since start, truncated to a whole number.
        /// </summary>
        private long GetElapsed(DateTime start)
        {
            return (long)DateTime.Now.Subtract(start).TotalMilliseconds;
        }

        /// <summary>
        /// Shortens ids for logs. Null and empty become readable words, and text of up to 8
        /// characters passes unchanged. Longer text keeps the first and last 4 characters, so
        /// "abcdefghijkl" becomes "abcd...ijkl".
        /// </summary>
        private string Truncate(string text)
        {
            if (text == null)
            {
                return "null";
            }

            if (text == string.Empty)
            {
                return "string.Empty";
            }

            var length = 4;

            if (text.Length <= (2 * length))
            {
                return text;
            }

            return text.Substring(0, length) + "..." + text.Substring(text.Length - length, length);
        }

    }
}
