/*
 * Decides whether to show a dialog from UserDialogHandler, and also manages that dialog. When the
 * conditions no longer hold, a visible dialog is dismissed. While the dialog is visible, the rule
 * reports no match so it is not shown twice. Execution only shows the dialog and returns true
 * without waiting. The handler comes from MvvmCross IoC, and its visibility state carries over
 * between calls.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Gandalf.UltraFocus;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using Persistence;
using CyveZo.App.Model;
using CyveZo.App.Model.Managers;

namespace Gandalf.Managers.StartupManager.Rules;

public class UltraFocusDialogRule : IRuleAsync
{
    private readonly IProgramManager _programManager;
    private readonly IPersistenceManager _persistenceManager;
    private readonly IHearingModel _hearingModel;
    private UserDialogHandler _userDialogHandler;

    public UltraFocusDialogRule(IProgramManager programManager, IPersistenceManager persistenceManager, IHearingModel hearingModel)
    {
        _programManager = programManager ?? throw new ArgumentNullException(nameof(programManager));
        _persistenceManager = persistenceManager ?? throw new ArgumentNullException(nameof(persistenceManager));
        _hearingModel = hearingModel ?? throw new ArgumentNullException(nameof(hearingModel));
        _userDialogHandler = Mvx.IoCProvider.IoCConstruct<UserDialogHandler>();
    }

    public bool ShowInDemoMode => true;

    public bool ShowInEntryFlow => false;

    public Task<bool> ExecuteAsync()
    {
        _userDialogHandler.ShowUserDialog();
        return Task.FromResult(true);
    }

    public Task<bool> IsMatchAsync()
    {
        // Example: conditions hold but the dialog is already visible, so the result becomes false.
        // Conditions fail with the dialog visible, so it is dismissed and the result stays false.
        var show = ShowDialog();
        if (!show)
        {
            if (_userDialogHandler.DialogIsVisible)
                _userDialogHandler.DismissErrorDialog();
        }
        else
        {
            if (_userDialogHandler.DialogIsVisible)
                show = false;
        }
        return Task.FromResult(show);
    }

    private bool ShowDialog()
    {
        if (!_persistenceManager.EntryFlowCompleted())
        {
            // Don't show before entry flow is completed
            return false;
        }

        var hearingSystem = _hearingModel.CurrentHearingSystem;

        if (!hearingSystem.AnyConnectedHearingInstruments())
        {
            // No RHI or LHI is paired and connected
            return false;
        }

        if (_programManager.IsHiInTwoDifferentPrograms())
        {
            // When the 2 ears programs are different
            return false;
        }

        // Checked before the selected program is read, so the program and input-mode tests below
        // see a settled selection.
        if (_programManager.IsProgramChangeOngoing)
        {
            // Do nothing if selected program isn't up to date as a programming failure could happen
            return false;
        }

        var selectedProgram = _programManager.GetCurrentSelectedProgram();

        //Only for UFO program
        if (selectedProgram.UnifiedEnvironmentId != 15)
        {
            return false;
        }

        //Only for TV and Streaming
        // ReSharper disable once SwitchStatementHandlesSomeKnownEnumValuesWithDefault
        switch (selectedProgram.InputMode)
        {
            case ProgramInputMode.StreamingSolo:
            case ProgramInputMode.StreamingInternal:
            case ProgramInputMode.StreamingExternal:
                break;
            default:
                //UFO only for TV or Streaming
                return false;
        }

        if (hearingSystem.Configuration != HearingSystemConfiguration.Make2)
        {
            return false;
        }
        
        // The two charging counts are computed the same way over all instruments, so the final
        // test is exactly one instrument in state Ok and exactly one charging. For example, one Ok
        // and one charging gives true, while two Ok instruments give false.
        var rhiConnected = hearingSystem.Instruments.Count(x => (x.State == HearingInstrumentState.Ok)) == 1;
        var rhiCharging = hearingSystem.Instruments.Count(x => (x.BatteryChargingState == HIBatteryChargingState.Charging)) == 1;
        var lhiCharging = hearingSystem.Instruments.Count(x => x.BatteryChargingState == HIBatteryChargingState.Charging) == 1;
        
        return rhiConnected && (rhiCharging || lhiCharging);
    }
}
