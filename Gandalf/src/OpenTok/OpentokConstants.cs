/*
 * Holds string constants used as keys for call data (API key, session, token, call ID, caller name
 * and several flags) and as call-response action names.
 */
namespace Gandalf.OpenTok
{
    public static class OpentokConstants
    {
        public const string BundleKey_ApiKey = "ApiKey";
        public const string BundleKey_SessionID = "SessionID";
        public const string BundleKey_TokenID = "TokenID";
        public const string BundleKey_CallID = "CallID";
        public const string BundleKey_IsLooping = "IsLooping";
        public const string BundleKey_FakeIsInCall = "FakeIsInCall";
        public const string BundleKey_CallerName = "CallerName";
        public const string BundleKey_SuspendRendezvousService = "SuspendRendezvousService";
        /// <summary>
        /// These are compile-time constants, so a changed value needs every caller rebuilt, and any
        /// other reader of these keys must match the strings exactly.
        /// </summary>
        public const string CALL_RESPONSE_ACTION_KEY = "CallResponseAction";
        public const string CALL_ACCEPT_ACTION = "CallAcceptAction";
        public const string CALL_REJECT_ACTION = "CallRejectAction";
        public const string CALL_HANG_UP = "CallHangUp";
        public const string LiveAssistanceChatNotificationIntentExtra = "LiveAssistanceChatlNotificationIntentExtra";
    }
}
