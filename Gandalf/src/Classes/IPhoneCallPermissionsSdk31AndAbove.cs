/*
 * Checks and requests the call-answering permission for SDK 31 and above; both operations are
 * awaitable.
 */
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;

namespace Gandalf.Classes;

public interface IPhoneCallPermissionsSdk31AndAbove
{
    Task<PermissionStatus> CheckStatusAsync();

    Task<PermissionStatus> RequestAsync();
}
