/*
 * Reports the full-screen intent permission as always granted. Both request methods do nothing,
 * and RequestWithDialog returns an already completed task.
 */
using Microsoft.Maui.ApplicationModel;
using System.Threading.Tasks;

namespace Gandalf.Classes
{
    public class DefaultFullScreenIntentPermission : IFullScreenIntentPermission
    {
        public Task<PermissionStatus> CheckStatus()
        {
            return Task.FromResult(PermissionStatus.Granted);
        }

        public void Request()
        {
        }

        public Task RequestWithDialog()
        {
            return Task.CompletedTask;
        }
    }
}
