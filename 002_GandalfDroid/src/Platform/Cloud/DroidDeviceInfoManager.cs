using Gandalf.Managers;
using CyveZo.App.Cloud;

namespace Gandalf.Droid.Platform.Cloud;

/// <summary>
/// Adds nothing beyond the interface it implements.
/// </summary>
public class DroidDeviceInfoManager : IDeviceInfoManager
{
}
