/*
 * Shows the second install-guide page: a billboard asking the user to stay in the app during
 * installation, with a footer button leading to RftPreFlightViewModel.
 */
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.NavigationFlow;
using Gandalf.ROS.Common;
using Gandalf.ViewModels.Common.Pages;
using MvvmCross.Navigation;

namespace Gandalf.ROS.InstallRfx;

[NavigationFlow(true)]
public class PleaseStayViewModel : RfxPageViewModel
{
    public BillboardViewModel BillboardViewModel { get; set; }

    public PleaseStayViewModel(IMvxNavigationService navigationService) : base(navigationService)
    {
        var nextButton = CreateDynamicStartButton(() => typeof(RftPreFlightViewModel), Alignment.Center);
        nextButton.Label.Text = new StringsIds("ROSRftAcceptAndInstallButton");
        Footer.AddButton(nextButton);
    }

    /// <summary>
    /// The billboard is rebuilt each time items are created and becomes the page's only element,
    /// also exposed through BillboardViewModel.
    /// </summary>
    protected override Task<PageElementViewModel[]> CreateItems()
    {
        BillboardViewModel = BillboardViewModel.CreateDefault(
            new StringsIds("RemoteOptimizationRFXInstallationInstructionsTitleInstructionSteps"),
            new StringsIds("ROSRftInstallationOnlyOneMinute"),
            "stay_in_app",
            new StringsIds("ROSRftInstallStayInApp"));

        return Task.FromResult<PageElementViewModel[]>([BillboardViewModel]);
    }

    protected override string LeaveView()
    {
        return "RFTInstallGuide2";
    }
}
