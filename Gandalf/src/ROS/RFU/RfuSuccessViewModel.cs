/*
 * Shows the final success page of an installation. The constructor hides back navigation and
 * replaces the footer with a single close button. CreateItems awaits the hearing model and picks
 * the body message by the number of paired hearing instruments. It returns a fixed vertical layout
 * of spacers, a success icon, a title and that message.
 */
using Gandalf.Analytics.ActionTypes;
using Gandalf.Analytics.ContentId;
using Gandalf.Analytics;
using Gandalf.Classes;
using Gandalf.NavigationFlow;
using Gandalf.ROS.Common;
using Gandalf.ViewModels;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Pages;
using MvvmCross.Navigation;
using CyveZo.App.Common;
using CyveZo.App.Model;
using System.Threading.Tasks;

namespace Gandalf.ROS.RFU;

public class RfuSuccessViewModel : AbstractRfuPageViewModel
{
    public RfuSuccessViewModel(IMvxNavigationService navigationService) : base(navigationService)
    {
        HidesBackNavigation = true;
        // The footer is cleared first so the close button is the only button on this page.
        Footer.ButtonList.Clear();
        var closeButton = CreateCloseButton();
        Footer.AddButton(closeButton);
    }

    protected override async Task<PageElementViewModel[]> CreateItems()
    {
        // More than one paired instrument picks the plural message; for example, 2 gives the
        // plural text, while 1 or 0 gives the single-device text.
        var messageTextStringIds = (await Singleton.Get<IHearingModel>()).CurrentHearingSystem.GetPairedHearingInstruments().Count > 1
                    ? new StringsIds("RemoteOptimizationRFUInstallationMessageInstallSuccessful")
                    : new StringsIds("RemoteOptimizationRFUInstallationMessageInstallSuccessfulSingle");

        // Order matters for layout: a 150-high spacer, the check icon, a 10-high spacer, the
        // title, another 10-high spacer, then the message chosen above.
        return new PageElementViewModel[]
            {
                new DividerPageElementViewModel { BackgroundColor = SharedThemeManager.LightTheme.Background, Height = 150 },
                ImagePageElementViewModel.CreateWithImage("con_middle_check_l", SharedThemeManager.LightTheme.Success, ViewContentMode.Center),
                new DividerPageElementViewModel { BackgroundColor = SharedThemeManager.LightTheme.Background, Height = 10 },
                MessagePageElementViewModel.CreateDefaultCenteredWithText(new StringsIds("RemoteOptimizationRFXInstallationTitleInstallSuccessful")),
                new DividerPageElementViewModel { BackgroundColor = SharedThemeManager.LightTheme.Background, Height = 10 },
                MessagePageElementViewModel.CreateDefaultCenteredWithText(messageTextStringIds)
            };
    }
}
