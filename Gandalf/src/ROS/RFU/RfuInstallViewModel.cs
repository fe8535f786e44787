/*
 * Page that runs the RFU installation. Once initialisation completes, it starts an RFU/DFU trace
 * and builds an InstallationStateMachine. The machine is driven by a demo or a real installation
 * object that gets this page and its StateData. Back navigation is hidden while it runs.
 */
using System.Linq;
using System.Threading.Tasks;
using Gandalf.NavigationFlow;
using Gandalf.ROS.RFU.States;
using Gandalf.ViewModels.Common.Pages;
using CyveZo.App.Common.Logging;
using CyveZo.App.Common.Statemachine.Runtime;
using CyveZo.App.Tracing;
using MvvmCross;
using MvvmCross.Navigation;

namespace Gandalf.ROS.RFU;

[NavigationFlow(true)]
public class RfuInstallViewModel : AbstractRfuPageViewModel
{
    private InstallationStateMachine _stateMachine;
    /// <summary>
    /// Static, so it is shared across all instances and replaced each time a page sets up its state
    /// machine.
    /// </summary>
    private static AbstractRfuInstallation _smInstance;
    private readonly ITracer _tracer;

    public RfuInstallViewModel(IMvxNavigationService navigationService) : base(navigationService)
    {
        _tracer = Mvx.IoCProvider.Resolve<ITracer>();
        HidesBackNavigation = true;
    }

    protected override void OnInitComplete()
    {
        _stateMachine = SetupStateMachine();
    }

    private InstallationStateMachine SetupStateMachine()
    {
        _tracer.CreateAndStart("RFU/DFU", true);
        _tracer.Log("RFU/DFU", "RfuInstallViewModel.SetupStateMachine start");
        var stateMachine = new InstallationStateMachine("RfuInstallation", false);
        // Demo mode picks DemoRfuInstallation; the real RfuInstallation also receives the Tracker.
        _smInstance = IsInDemoMode ? new DemoRfuInstallation(stateMachine, this, StateData) : (AbstractRfuInstallation)new RfuInstallation(stateMachine, this, StateData, Tracker);
        stateMachine.Initialise(_smInstance, true);

        return stateMachine;
    }

    protected override Task<PageElementViewModel[]> CreateItems()
    {
        // Returns a copy of the current Elements, so later changes to Elements are not reflected
        // in the returned array.
        return Task.FromResult(Elements.ToArray());
    }

    protected override string LeaveView() => "RfuInstallation";
}
