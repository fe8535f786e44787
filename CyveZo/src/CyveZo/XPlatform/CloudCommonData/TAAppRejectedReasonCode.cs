/*
 * Rejection reason codes; the first one, value 0, is TAAppRejectedReasonCodeDeclined.
 */
namespace CyveZo.XPlatform.CloudCommonData
{
    public enum TAAppRejectedReasonCode
    {
        TAAppRejectedReasonCodeDeclined,
        userFailed,
        NO_PERMISSON,
        ALREADY_IN_CALL,
        CALL_NOT_ANSWERED_IN_TIME,
        SYSTEM_ERROR,
    }
}
