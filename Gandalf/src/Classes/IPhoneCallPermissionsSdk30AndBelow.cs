/*
 * Checks and requests the call-answering permission for SDK 30 and below; both operations are
 * awaitable.
 */
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;

namespace Gandalf.Classes;

public interface IPhoneCallPermissionsSdk30AndBelow
{
    Task<PermissionStatus> CheckStatusAsync();

    Task<PermissionStatus> RequestAsync();
}
