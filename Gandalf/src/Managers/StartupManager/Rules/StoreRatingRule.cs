/*
 * Asks for a store rating once. It only matches when the VoIP manager is not bound, the main
 * screen is active and the rating manager allows a rating. Execution awaits the rating call and
 * then the main screen before reporting success. Eligibility in demo mode follows the NPS setting.
 */
using System;
using System.Threading.Tasks;
using Gandalf.Extensions;
using Gandalf.Managers.NPSManager;
using Gandalf.Managers.VoipManager;

namespace Gandalf.Managers.StartupManager.Rules;

public class StoreRatingRule : IRuleAsync, IExecuteOnce
{
    private readonly IGNPresenter _presenter;
    private readonly IAppRatingManager _appRatingManager;
    private readonly IVoipManager _voipManager;
    private readonly INPSManager _npsManager;

    public StoreRatingRule(IGNPresenter presenter, IAppRatingManager appRatingManager, IVoipManager voipManager, INPSManager npsManager)
    {
        _presenter = presenter ?? throw new ArgumentNullException(nameof(presenter));
        _appRatingManager = appRatingManager ?? throw new ArgumentNullException(nameof(appRatingManager));
        _voipManager = voipManager ?? throw new ArgumentNullException(nameof(voipManager));
        _npsManager = npsManager ?? throw new ArgumentNullException(nameof(npsManager));
    }
    
    /// <summary>
    /// Demo-mode eligibility follows whether NPS is enabled rather than a fixed value.
    /// </summary>
    public bool ShowInDemoMode => _npsManager.IsNPSEnabled;

    public bool ShowInEntryFlow => false;

    public bool IsExecuted { get; set; }

    public Task<bool> IsMatchAsync()
    {
        if (_voipManager.IsBound)
            return Task.FromResult(false);
        return Task.FromResult(_presenter.IsMainScreenActive() && _appRatingManager.CanShowStoreRating());
    }

    public async Task<bool> ExecuteAsync()
    {
        await _appRatingManager.ShowStoreRatingAsync();
        // The returned task completes only after WaitForMainScreen, so the rule finishes once the
        // main screen is back after the rating call.
        await _presenter.WaitForMainScreen();
        return true;
    }
}
