/*
 * Builds the checklist page shown before an RFU install. The footer has a cancel button and a
 * centred continue button that leads to RfuPreflightViewModel. The content is a fixed list of
 * headers, spacing dividers and bullet items taken from string resource IDs.
 */
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.NavigationFlow;
using Gandalf.ROS.Common.CloudAccount;
using Gandalf.ROS.Common.HearingInstrument;
using Gandalf.CyveZoResources;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Pages;
using MvvmCross.Navigation;

namespace Gandalf.ROS.RFU;

[NavigationFlow(true)]
public class RfuChecklistViewModel : AbstractRfuPageViewModel
{
    public RfuChecklistViewModel(IMvxNavigationService navigationService) : base(navigationService)
    {
        Footer.AddButton(CreateCancelButton());

        // The continue button is added after the cancel button, so it comes second in the footer's
        // button list.
        ToolbarButtonViewModel continueButton = this.CreateContinueButton<RfuPreflightViewModel>(Alignment.Center, false, new StringsIds("RFUInstructionButtonAcceptAndContinue"));
        Footer.AddButton(continueButton);
    }

    protected override string LeaveView() => "InstallingRFUAcceptScreen";
    /// <summary>
    /// The items never change, so an already completed task is returned. The first header is built
    /// from an empty StringsIds with no key.
    /// </summary>
    protected override Task<PageElementViewModel[]> CreateItems() => Task.FromResult(
        new PageElementViewModel[]
        {
            MessagePageElementViewModel.CreateHeaderWithText(new StringsIds()),
            MessagePageElementViewModel.CreateHeaderWithText(new StringsIds("RemoteOptimizationRFXInstallationInstructionsTitlePleaseBeAware")),
            new DividerPageElementViewModel { BackgroundColor = SharedThemeManager.LightTheme.Background, IndentationLevel = -1, Height = 20 },
            ListItemPageElementViewModel.CreateDefaultWithText(new StringsIds("RFUInstructionBeforeChecklist3")),
            new DividerPageElementViewModel { BackgroundColor = SharedThemeManager.LightTheme.Background, IndentationLevel = -1, Height = 10 },
            ListItemPageElementViewModel.CreateDefaultWithText(new StringsIds("ACCRFUBullet2")),
        });
}
