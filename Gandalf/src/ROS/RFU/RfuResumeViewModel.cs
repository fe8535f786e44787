/*
 * Resumes an interrupted installation by handing this page to a state machine. Once initialisation
 * completes, the page builds an RfuResumeStateMachine, wraps it together with this page and the
 * current flow state in an RfuResumeInstance, and initialises it. The page's items are whatever is
 * in Elements when CreateItems runs.
 */
using System.Linq;
using Gandalf.NavigationFlow;
using Gandalf.ROS.Common;
using Gandalf.ROS.RFU.States;
using Gandalf.ViewModels;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Pages;
using MvvmCross.Navigation;
using CyveZo.App.Common.Logging;
using CyveZo.App.Common.Statemachine.Runtime;

namespace Gandalf.ROS.RFU;

[NavigationFlow(true)]
public class RfuResumeViewModel : AbstractRfuPageViewModel
{
    private RfuResumeStateMachine _stateMachine;
    /// <summary>
    /// Static, so every page of this type shares one instance; each SetupStateMachine call replaces
    /// it with one bound to the newest page.
    /// </summary>
    private static AbstractRfuResumeInstance _smInstance;
    private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<RfuResumeViewModel>();
    public RfuResumeViewModel(IMvxNavigationService navigationService) : base(navigationService)
    {
    }

    protected override string LeaveView()
    {
        return "RfuResumeScreen";
    }

    protected override void OnInitComplete()
    {
        base.OnInitComplete();
        // Built here instead of in the constructor because it needs StateData, which the instance
        // below receives.
        _stateMachine = SetupStateMachine();
    }

    private RfuResumeStateMachine SetupStateMachine()
    {
        var resumeStateMachine = new RfuResumeStateMachine("RfuResumeInstallation");
        _smInstance = new RfuResumeInstance(resumeStateMachine, this, StateData);
        resumeStateMachine.Initialise(_smInstance, true);
        return resumeStateMachine;
    }

    protected override Task<PageElementViewModel[]> CreateItems()
    {
        // Returns a copy of the current Elements, so later changes to Elements do not alter the
        // returned array.
        return Task.FromResult(Elements.ToArray());
    }
}
