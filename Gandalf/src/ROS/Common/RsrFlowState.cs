/*
 * Four flow states, with New as the default zero value.
 */
namespace Gandalf.ROS.Common
{
    public enum RsrFlowState
    {
        New,
        Sent,
        Failed,
        Closed
    }
}
