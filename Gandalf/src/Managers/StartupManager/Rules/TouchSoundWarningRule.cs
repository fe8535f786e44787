/*
 * Warns once about touch sounds. It matches when the app is active and focused, touch sounds are
 * enabled, the hearing system is fully connected, and both the phone and the hearing system
 * support direct streaming. Execution creates a new TaskCompletionSource, shows a dialog with a
 * single OK button, and returns the source's task. That task completes with true when the button
 * runs Ok. Without a streaming manager the rule never matches.
 */
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.Helpers;
using Gandalf.ViewModels;
using CyveZo.App.Model;
using CyveZo.App.Model.Managers;

namespace Gandalf.Managers.StartupManager.Rules;

public class TouchSoundWarningRule : IRuleAsync, IExecuteOnce
{
    /// <summary>
    /// Created anew on each execution, and Ok completes whichever source is stored here when the
    /// button is pressed.
    /// </summary>
    private TaskCompletionSource<bool> _taskCompletionSource;

    private readonly IDirectStreamingManager _directStreamingManager;
    private readonly IHearingModel _hearingModel;
    private readonly IAppState _appState;
    private readonly ITouchSound _touchSound;

    public bool ShowInDemoMode => false;
    public bool ShowInEntryFlow => false;
    public bool IsExecuted { get; set; }

    /// <summary>
    /// The streaming manager is optional and defaults to null, unlike the other dependencies, which
    /// throw when null.
    /// </summary>
    public TouchSoundWarningRule(IHearingModel hearingModel, IAppStateManager appStateManager, ITouchSound touchSound, IDirectStreamingManager directStreamingManager = null)
    {
        _hearingModel = hearingModel ?? throw new System.ArgumentNullException(nameof(hearingModel));
        _appState = appStateManager ?? throw new System.ArgumentNullException(nameof(appStateManager));
        _touchSound = touchSound ?? throw new System.ArgumentNullException(nameof(touchSound));
        _directStreamingManager = directStreamingManager;
    }

    public Task<bool> ExecuteAsync()
    {
        // Must be assigned before the dialog is shown, because the OK command reads this field.
        _taskCompletionSource = new TaskCompletionSource<bool>();
        ShowTouchSoundsWarningDialog();
        // Stays pending until OK is pressed, since nothing else in this class completes it.
        return _taskCompletionSource.Task;
    }

    public Task<bool> IsMatchAsync()
    {
        return Task.FromResult(ShouldLaunchDialog());
    }

    /// <summary>
    /// Every check must pass; the first one that fails returns false.
    /// </summary>
    private bool ShouldLaunchDialog()
    {
        // Enter if one condition is false
        if (!_appState.IsAppActive || !_appState.IsAppFocused)
        {
            return false;
        }
        if (!_touchSound.IsTouchSoundsEnabled)
        {
            return false;
        }
        if (!_hearingModel.CurrentHearingSystem.HearingSystemFullyConnected())
        {
            return false;
        }
        // Without a streaming manager the streaming checks below cannot run, so the rule does not
        // match.
        if (_directStreamingManager == null)
        {
            return false;
        }
        if (_directStreamingManager.IsMobileDeviceSupportingStreaming() && _directStreamingManager.IsHearingSystemSupportingStreaming())
        {
            return true;
        }
        return false;
    }

    private void Ok()
    {
        // TrySetResult ignores calls after the first on the same source, so a second press of the same
        // dialog's button has no effect.
        _taskCompletionSource.TrySetResult(true);
    }

    private void ShowTouchSoundsWarningDialog()
    {
        var okButton = DialogViewModelInitArguments.CreateDefaultButton(
            new StringsIds("ConsentPopupButtonOK"),
            new MvvmCross.Commands.MvxCommand(Ok)
        );

        // The dialog call is not awaited; the rule waits on the TaskCompletionSource instead.
        DialogViewModel.ShowDialog(
            new StringsIds("PhoneClipIssueAndroidNotificationTitle"),
            new StringsIds("AndroidTouchSoundsNotificationBody"),
            new[] { okButton }
        );
    }
}
