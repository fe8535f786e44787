/*
 * Checks the full-screen intent permission and requests it either directly or, awaitably, through
 * a dialog.
 */
using System.Threading.Tasks;
using Microsoft.Maui.ApplicationModel;

namespace Gandalf.Classes;

public interface IFullScreenIntentPermission
{
    Task<PermissionStatus> CheckStatus();

    void Request();

    Task RequestWithDialog();
}
