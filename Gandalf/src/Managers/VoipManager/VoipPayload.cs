/*
 * Plain call data held in public fields, with lowercase key constants matching each field name
 * plus a reason key. SuspendRendezvousService feeds the VoipCallInfo property of the same name.
 */
namespace Gandalf.Managers.VoipManager
{
    public class VoipPayload
    {
        public string ApiKey;
        public string SessionId;
        public string TokenId;
        public bool HasVideo;
        public string CallerName;
        public bool SuspendRendezvousService;

        public const string MessageKeySession = "sessionid";
        public const string MessageKeyToken = "tokenid";
        public const string MessageKeyVideo = "hasvideo";
        public const string MessageKeyCallerName = "callername";
        public const string MessageKeyApiKey = "apikey";
        public const string MessageKeySuspendRendezvousService = "suspendrendezvousservice";
        public const string MessageKeyReason = "reason";
    }
}
