/*
 * Builds an IDeviceInfo from the given pnsHandle string.
 */
using CyveZo.App.Cloud;

namespace Gandalf.Managers;



public interface IDeviceInfoManager
{
    IDeviceInfo CreateDeviceInfo(string pnsHandle);
}
