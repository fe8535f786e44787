/*
 * Shows the first step of a navigation-flow wizard for installing an RFX: a billboard asking the
 * user to place the hearing instruments near the phone and insert batteries, worded by instrument
 * count and charging support. Prepare stores the init arguments. NavigationWillOccur later copies
 * the RFX id, item type and install action into the shared StateData, and creates install data
 * from the RFT cache only if none exists yet. The footer button moves on to PleaseStayViewModel.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.Managers.NotificationPermission;
using Gandalf.NavigationFlow;
using Gandalf.ROS.Common;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Pages;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using CyveZo.App.Common;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;
using CyveZo.App.Tracking.Gandalf.Events;
using CyveZo.App.Tracking.Gandalf.Extensions;

namespace Gandalf.ROS.InstallRfx;

[NavigationFlow(true)]
public class InstallGuideViewModel : RfxPageViewModel<PageViewModelInitArguments>
{
    private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<InstallGuideViewModel>();

    private PageViewModelInitArguments args;

    public InstallGuideViewModel(IMvxNavigationService navigationService) : base(navigationService)
    {
        // Unsubscribing before subscribing keeps exactly one WizardStatusViewModel handler
        // attached even when this page is constructed repeatedly. The cast requires the registered
        // flow manager to be an AutoNavigationFlowManager; otherwise navigationFlow is null and
        // the next line throws a NullReferenceException.
        var navigationFlow = Mvx.IoCProvider.GetSingleton<INavigationFlowManager>() as AutoNavigationFlowManager;
        navigationFlow.CurrentStepChanged -= WizardStatusViewModel.OnCurrentStepChanged;
        navigationFlow.CurrentStepChanged += WizardStatusViewModel.OnCurrentStepChanged;
        navigationFlow.StartListeningToViewModelChanges(this.GetType());
        WizardStatusViewModel.ShowView = true;
        // Resets the wizard indicator to its first step.
        WizardStatusViewModel.CurrentStep = 0;

        var nextButton = CreateDynamicStartButton(() => typeof(PleaseStayViewModel), Alignment.Center);
        nextButton.Label.Text = new StringsIds("ROSRftDetailsContinueButton");
        Footer.AddButton(nextButton);

        Tracker.NavigationEvent().NavigatedTo(ViewType.ROSInstallDetailsEvent);
    }

    public BillboardViewModel BillboardViewModel { get; set; }

    public override void Prepare(PageViewModelInitArguments parameter)
    {
        base.Prepare(parameter);
        // NavigationWillOccur dereferences args, so Prepare must have run before it.
        args = parameter;
    }

    protected override void NavigationWillOccur()
    {
        if (StateData != null)
        {
            StateData.RfxId = args.RfxId;
            StateData.ItemType = args.ItemType;
            StateData.Action = args.InstallAction;

            // Existing install data is kept, so returning through this page does not rebuild it
            // from the cache.
            if (StateData.InstallData == null)
            {
                StateData.InstallData = RftInstallationData.Create(ROSCacheHelper.RftCache.GetByRftId(args.RfxId));
            }
        }
        else
        {
            Logger.Error("StateData is null in StateData!");
        }
    }

    protected override Task<PageElementViewModel[]> CreateItems()
    {
        var pairedInstruments = Singleton.Get<IHearingModel>().Result.CurrentHearingSystem.GetPairedHearingInstruments();
        // Fewer than two paired instruments, zero included, selects the singular texts. For
        // example, one paired instrument that supports charging picks the charged-batteries single
        // text.
        var isSingle = pairedInstruments.Count < 2;
        StringsIds placeBatteriesStringId;

        // A single charging-capable instrument is enough to choose the charged-batteries wording
        // for the whole set.
        if (pairedInstruments.Any(x => x.BatteryChargingSupported))
        {
            placeBatteriesStringId =
                isSingle
                    ? new StringsIds("ROSInstallNewFittingPlaceChargedBatteriesSingle")
                    : new StringsIds("ROSInstallNewFittingPlaceChargedBatteries");
        }
        else
        {
            placeBatteriesStringId =
                isSingle
                    ? new StringsIds("ROSInstallNewFittingPlaceFreshBatteriesSingle")
                    : new StringsIds("ROSInstallNewFittingPlaceFreshBatteries");
        }

        BillboardViewModel = BillboardViewModel.CreateDefault(
            new StringsIds("RemoteOptimizationRFXInstallationInstructionsTitleInstructionSteps"),
            isSingle ? new StringsIds("ROSInstallNewFittingPlaceSingle") : new StringsIds("ROSInstallNewFittingPlace"),
            "place_near_mobile",
            placeBatteriesStringId);

        return Task.FromResult<PageElementViewModel[]>([BillboardViewModel]);
    }

    protected override string LeaveView()
    {
        return "RFTInstallGuide1";
    }
}
