/*
 * Contract with a single call that shows device-bonded information.
 */
namespace Gandalf.ROS.Common
{
    public interface IDeviceBondedHandler
    {
        void ShowDeviceBondedInfo();
    }
}
