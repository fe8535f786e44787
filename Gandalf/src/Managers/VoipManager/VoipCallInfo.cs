/*
 * Describes one incoming call: an identifier, the time it was accepted and its payload. A payload
 * whose session id equals a fixed marker stands for a placeholder call. The constructor overload
 * can build such a payload, and both IsDummyCall methods recognise it.
 */
using System;

namespace Gandalf.Managers.VoipManager
{
    public class VoipCallInfo
    {
        private static readonly string _dummySessionId = "dummy";

        public object CallID { get; set; }

        /// <summary>
        /// False when no payload is set; otherwise it returns the payload's flag.
        /// </summary>
        public bool SuspendRendezvousService
        {
            get
            {
                if (Payload == null)
                {
                    return false;
                }

                return Payload.SuspendRendezvousService;
            }
        }

        public DateTime Accepted { get; set; }

        public VoipPayload Payload { get; set; }

        public VoipCallInfo()
        {
        }

        /// <summary>
        /// Passing true builds a placeholder payload with the marker session id, empty key and
        /// token, and video on. Passing false leaves Payload null.
        /// </summary>
        public VoipCallInfo(bool initWithDummyPayload)
        {
            if (initWithDummyPayload)
            {
                Payload = new VoipPayload
                {
                    ApiKey = "",
                    SessionId = _dummySessionId,
                    TokenId = "",
                    HasVideo = true,
                    CallerName = " ",  // We need a blank space to prevent name label sizing glitches
                };
            }
        }

        public bool IsDummyCall()
        {
            if (Payload == null)
            {
                return false;
            }

            return Payload.SessionId == _dummySessionId;
        }

        /// <summary>
        /// Lets code that holds only a session id, such as the cloud wrapper, skip placeholder
        /// calls.
        /// </summary>
        public static bool IsDummyCall(string sessionId)
        {
            return sessionId == _dummySessionId;
        }
    }
}
