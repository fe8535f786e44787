/*
 * Constant string identifiers for three views; each value must stay exactly as written wherever it
 * is matched.
 */
namespace Gandalf
{
    public static class ViewIds
    {
        public const string RemoteFineTuningViewId       = "RemoteFineTuningView";
        public const string RemoteFirmwareUpdateViewId   = "RemoteFirmwareUpdate";
        public const string HearingAidUpdatesViewId      = "HearingAidUpdatesView";
    }
}
