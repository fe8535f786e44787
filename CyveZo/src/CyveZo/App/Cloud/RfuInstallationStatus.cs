/*
 * Steps of an RFU installation, from not started through running to success, failure, abort or
 * recovery.
 */
namespace CyveZo.App.Cloud
{
    public enum RfuInstallationStatus
    {
        NotStarted,
        InProgress,
        Succeeded,
        Failing,
        Failed,
        Aborted,
        Recovered,
        ConcludedFailed,
    }
}
