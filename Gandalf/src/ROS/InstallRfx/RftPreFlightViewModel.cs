/*
 * Runs a ready-check list before an install; the page's own footer holds only a cancel button. The
 * ReadyCheckListViewModel receives the footer, the page elements and a callback. When the callback
 * fires, the page waits if a dialog is showing, stops if navigation is blocked, clears the check,
 * and then navigates to InstallationViewModel with the flow id from StateData. The constructor
 * starts the first check at once.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.NavigationFlow;
using Gandalf.ROS.Common;
using Gandalf.ViewModels;
using Gandalf.ViewModels.Common.Pages;
using MvvmCross.Navigation;
using CyveZo.App.Tracking.Gandalf.Events;
using CyveZo.App.Tracking.Gandalf.Extensions;

namespace Gandalf.ROS.InstallRfx;

[NavigationFlow(true)]
public class RftPreFlightViewModel : RfxPageViewModel
{
    public RftPreFlightViewModel(IMvxNavigationService navigationService)
        : base(navigationService, false)
    {
        Footer.AddButton(CreateCancelButton(Alignment.Right));
        ErrorReadyCheck = new ReadyCheckListViewModel(Footer, () => ProceedeToNextViewAsync(), PageElements);
        IsLoading = isLoadingData;
        Tracker.NavigationEvent().NavigatedTo(ViewType.ROSPrepareCheckingForHearingInstrument);

        Refresh();
    }

    protected override void NavigationWillOccur()
    {
        if (ErrorReadyCheck != null)
        {
            ErrorReadyCheck = null;
        }
    }

    protected override Task<PageElementViewModel[]> CreateItems()
    {
        return Task.FromResult<PageElementViewModel[]>(PageElements.ToArray());
    }

    public override void ViewDestroy(bool viewFinishing = true)
    {
        base.ViewDestroy(viewFinishing);
        // Elements are disposed only when the view is finishing, not on a temporary destroy.
        // PageElements is then nulled, so later calls skip this block.
        if (viewFinishing && PageElements != null)
        {
            foreach (PageElementViewModel pageElement in Elements)
            {
                pageElement.Dispose();
            }

            PageElements = null;
        }
    }

    public ReadyCheckListViewModel ErrorReadyCheck { get; private set; }

    public bool IsLoading { get; set; }

    private void Refresh()
    {
        ErrorReadyCheck.Refresh();
    }

    protected override string LeaveView()
    {
        return "CheckingIfReady";
    }

    private async void ProceedeToNextViewAsync()
    {
        // While a dialog is up, the handler waits for the dialog state to change and then retries.
        // It unsubscribes itself before retrying, so each wait triggers one retry.
        if (IsDisplayingDialog)
        {
            IsDisplayingDialogChanged += IsDisplayingDialogChangedHandler;
            return;
        }

        if (NavigationBlocked)
        {
            return;
        }
        NavigationWillOccur();

        // Without StateData there is no flow id to pass on, so navigation is abandoned.
        if (StateData == null)
        {
            return;
        }

        await NavigationService.Navigate<InstallationViewModel, PageViewModelInitArguments>(new PageViewModelInitArguments
        {
            FlowId = StateData.Id
        });
    }

    private void IsDisplayingDialogChangedHandler(object sender, EventArgs e)
    {
        IsDisplayingDialogChanged -= IsDisplayingDialogChangedHandler;
        ProceedeToNextViewAsync();
    }
}
