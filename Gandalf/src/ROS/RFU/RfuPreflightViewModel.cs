/*
 * Runs a ready check before installation and lets the user proceed only when every check passes.
 * ReadyCheckListViewModel shares this page's footer and PageElements list, and CreateItems returns
 * a copy of that list. Each OkStateChanged event rebuilds the footer: only cancel while checks
 * refresh, then cancel plus continue or retry. Proceeding waits for any open dialog to close, then
 * makes sure a flow state exists before navigating to the install page with its flow id.
 */
using System.Linq;
using Gandalf.Analytics;
using Gandalf.Classes;
using Gandalf.NavigationFlow;
using Gandalf.ROS.Common;
using Gandalf.ViewModels;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Pages;
using MvvmCross.Navigation;
using CyveZo.App.Common.Extensions;

namespace Gandalf.ROS.RFU;

[NavigationFlow(true)]
public class RfuPreflightViewModel : AbstractRfuPageViewModel
{
    /// <summary>
    /// The three footer buttons are created once and reused, so ButtonList.Reload can swap the same
    /// instances in and out.
    /// </summary>
    private ToolbarButtonViewModel cancelButton;
    private ToolbarButtonViewModel retryButton;
    private ToolbarButtonViewModel continueButton;
    public RfuPreflightViewModel(IMvxNavigationService navigationService) : base(navigationService)
    {
        cancelButton = CreateCancelButton();
        continueButton = CreateContinueButton<RfuInstallViewModel>(Alignment.Center);
        retryButton = CreateStartButton(Retry, null, Alignment.Center, new StringsIds("RemoteOptimizationRFXInstallationRetryButtonText"));

        // ProceedeToNextView is handed to the ready check as its proceed callback.
        ErrorReadyCheck = new ReadyCheckListViewModel(Footer, new Action(ProceedeToNextView), PageElements);
        // Unsubscribed in ViewDestroy once the view finishes.
        ErrorReadyCheck.OkStateChanged += ReadyCheck_OkStateChanged;

        Footer.AddButton(cancelButton);
    }

    protected override void OnInitComplete()
    {
        base.OnInitComplete();

        // When the stored flow state shows an installation already started, the check lets
        // disconnected devices count as acceptable.
        if (StateData is { InstallationStarted: true })
        {
            ErrorReadyCheck.AllowDisconnected = true;
        }

        Refresh();
    }

    protected override string LeaveView()
    {
        // The ready check's current reason is appended to the fixed screen name, so the identifier
        // differs by check outcome.
        return "InstallingRFUPreCheckScreen" + ErrorReadyCheck.GetReadyCheckReason();
    }

    protected override Task<PageElementViewModel[]> CreateItems()
    {
        return Task.FromResult(PageElements.ToArray());
    }

    public ReadyCheckListViewModel ErrorReadyCheck { get; private set; }

    private void Refresh()
    {
        ErrorReadyCheck.Refresh();
    }

    private void ProceedeToNextView()
    {
        // While a dialog is showing, navigation is deferred: a one-shot handler calls this method
        // again when the dialog state changes.
        if (IsDisplayingDialog)
        {
            IsDisplayingDialogChanged += IsDisplayingDialogChangedHandler;
            return;
        }

        if (NavigationBlocked)
        {
            return;
        }

        if (StateDataManager == null)
        {
            return;
        }

        // With no flow state yet, a new one is started under a fresh Guid, and its Id becomes the
        // FlowId passed to the install page.
        if (StateData == null)
        {
            StateData = StateDataManager.StartNew(Guid.NewGuid());
        }

        if (StateData.Launcher == null)
        {
            StateData.Launcher = this;
        }

        NavigationWillOccur();

        NavigationService.Navigate<RfuInstallViewModel, PageViewModelInitArguments>(new PageViewModelInitArguments { FlowId = StateData.Id });
    }

    private void Retry(PageViewModelBase model)
    {
        // The retry button is removed at once; after the refresh, OkStateChanged reloads the
        // footer with either continue or retry.
        Footer.ButtonList.Remove(retryButton);
        ErrorReadyCheck.Refresh();
    }

    private void IsDisplayingDialogChangedHandler(object sender, EventArgs e)
    {
        // Unsubscribing before retrying keeps this handler one-shot; if a dialog is still showing,
        // the call subscribes it again.
        IsDisplayingDialogChanged -= IsDisplayingDialogChangedHandler;
        ProceedeToNextView();
    }
    public override void ViewDestroy(bool viewFinishing = true)
    {
        base.ViewDestroy(viewFinishing);

        // When the view is not finishing, the ready check and its subscription are left in place.
        if (!viewFinishing)
        {
            return;
        }

        ErrorReadyCheck.OkStateChanged -= ReadyCheck_OkStateChanged;
        ErrorReadyCheck = null;
    }

    private void ReadyCheck_OkStateChanged(object sender, EventArgs e)
    {
        // While checks refresh, only cancel is offered, so the user cannot continue or retry in
        // the middle of a refresh.
        if (ErrorReadyCheck.IsRefreshing)
        {
            Footer.ButtonList.Reload(new[] { cancelButton });
            return;
        }

        // For example, with every check passing the footer becomes cancel and continue; with any
        // failure it becomes cancel and retry.
        ToolbarButtonViewModel toolbarButtonViewModel = ErrorReadyCheck.IsAllOk ? continueButton : retryButton;

        Footer.ButtonList.Reload(new[] { cancelButton, toolbarButtonViewModel });
    }
}
