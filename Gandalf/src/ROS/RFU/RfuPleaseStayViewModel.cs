/*
 * Shows a fixed instruction page before the installation flow starts. The constructor puts one
 * centred continue button in the footer that leads to the checklist page. CreateItems builds a
 * single billboard from localized string ids and an image name, keeps it in BillboardViewModel and
 * returns it as the page's only element.
 */
using Gandalf.Classes;
using Gandalf.ROS.Common;
using Gandalf.ViewModels.Common.Pages;
using MvvmCross.Navigation;
using CyveZo.App.Common;
using CyveZo.App.Model;

namespace Gandalf.ROS.RFU;

public class RfuPleaseStayViewModel : AbstractRfuPageViewModel
{
    public RfuPleaseStayViewModel(IMvxNavigationService navigationService) : base(navigationService)
    {
        // The lambda supplies the target page type, so pressing this button moves on to
        // RfuChecklistViewModel.
        var startButton = CreateDynamicStartButton(() => typeof(RfuChecklistViewModel), Alignment.Center, null);
        startButton.Label.Text = new StringsIds("RFUContinueButtonText");
        Footer.AddButton(startButton);
    }

    protected override Task<PageElementViewModel[]> CreateItems()
    {
        _ = Singleton.Get<IHearingModel>().Result.CurrentHearingSystem.GetPairedHearingInstruments().Count;

        // The billboard is kept in the public property as well as being returned below, so callers
        // can reach the same instance the page shows.
        BillboardViewModel = BillboardViewModel.CreateDefault(
            new StringsIds("RFUInstructionsBeforeSubtitle"),
            new StringsIds("RFUInstructionApproxInstallationTime"),
            "stay_in_app",
            new StringsIds("ROSRftInstallStayInApp"));

        return Task.FromResult(new PageElementViewModel[] { BillboardViewModel });
    }

    public BillboardViewModel BillboardViewModel { get; set; }

    /// <summary>
    /// Returns a fixed screen identifier for this page.
    /// </summary>
    protected override string LeaveView()
    {
        return "RFTInstallGuide2";
    }
}
