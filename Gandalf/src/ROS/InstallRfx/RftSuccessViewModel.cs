/*
 * Shows the final page after an install: back navigation is hidden, the footer is reduced to a
 * single close button, and a check image sits between spacers above a success title and message.
 * The message depends on StateData.Action: Apply gets the installation wording, and every other
 * action gets the restore wording. Closing checks notification settings and offers to turn them
 * on, except after a roll back. That choice uses the action passed to Prepare, not StateData.
 */
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.Managers.NotificationPermission;
using Gandalf.NavigationFlow;
using Gandalf.ROS.Common;
using Gandalf.ViewModels;
using Gandalf.ViewModels.Common.Pages;
using MvvmCross;
using MvvmCross.Navigation;

namespace Gandalf.ROS.InstallRfx;

[NavigationFlow(true)]
public class RftSuccessViewModel : RfxPageViewModel<PageViewModelInitArguments>
{
    private PageViewModelAction action;

    public RftSuccessViewModel(IMvxNavigationService navigationService) : base(navigationService)
    {
        HidesBackNavigation = true;
        // Clearing first leaves the close button as the only footer button.
        Footer.ButtonList.Clear();
        var closeButton = CreateCloseButton(() => StartNavigationDialogAsync());
        Footer.AddButton(closeButton);
    }

    public override void Prepare(PageViewModelInitArguments parameter)
    {
        base.Prepare(parameter);
        action = parameter.InstallAction;
    }

    protected override async Task<PageElementViewModel[]> CreateItems()
    {
        StringsIds message = new StringsIds("RemoteOptimizationRFXInstallationMessageInstallSuccessful");

        if (StateData.Action != PageViewModelAction.Apply)
        {
            message = new StringsIds("RemoteOptimizationRFTRestoreMessageInstallSuccessful");
        }

        // Divider heights of 150 and 10 set the vertical spacing above the icon, title and
        // message.
        return await Task.FromResult<PageElementViewModel[]>([
            new DividerPageElementViewModel
            {
                BackgroundColor = SharedThemeManager.LightTheme.Background,
                Height = 150
            },
            ImagePageElementViewModel.CreateWithImage("con_middle_check_l", SharedThemeManager.LightTheme.Success, ViewContentMode.Center),
            new DividerPageElementViewModel
            {
                BackgroundColor = SharedThemeManager.LightTheme.Background,
                Height = 10
            },
            MessagePageElementViewModel.CreateDefaultCenteredWithText(new StringsIds("RemoteOptimizationRFXInstallationTitleInstallSuccessful")).Bolded(),
            new DividerPageElementViewModel
            {
                BackgroundColor = SharedThemeManager.LightTheme.Background,
                Height = 10
            },
            MessagePageElementViewModel.CreateDefaultCenteredWithText(message)
        ]);
    }

    private async void StartNavigationDialogAsync()
    {
        // For RollBack and RollBackDispenser, closing skips the notification check entirely. For
        // any other action, Apply included, the dialog appears only when the settings check
        // reports false.
        if (action != PageViewModelAction.RollBack && action != PageViewModelAction.RollBackDispenser)
        {
            var notif = Mvx.IoCProvider.GetSingleton<INotificationPermissionManager>();
            var settingsStatus = await notif.CheckNotificationSettingsStatus();
            if (!settingsStatus)
            {
                await notif.ShowTurnOnNotificationsDialog();
            }
        }
    }
}
