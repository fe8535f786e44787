/*
 * Startup rule that runs the consent request when consent is scheduled and the VoIP manager is not
 * bound. It then blocks until the consent UI raises WillExit, and pauses three more seconds before
 * the startup sequence continues.
 */
using System;
using CyveZo.App.Model.Consent;
using System.Threading.Tasks;
using Gandalf.Managers.VoipManager;
using System.Threading;

namespace Gandalf.Managers.StartupManager.Rules
{
    public class ConsentRule : IRuleAsync
    {
        private readonly IConsentManager _consentManager;
        private readonly IVoipManager _voipManager;

        /// <summary>
        /// Auto-reset signal set by the WillExit handler. The flag below records whether WillExit
        /// already fired during the request, in which case the wait is skipped.
        /// </summary>
        AutoResetEvent _uiWillExitSignal = new(false);
        bool _consentUiDidReportWillExit;

        public bool ShowInDemoMode => false;
        public bool ShowInEntryFlow => false;

        public ConsentRule(IConsentManager consentManager, IVoipManager voipManager)
        {
            _consentManager = consentManager;
            _voipManager = voipManager;
        }

        public Task<bool> IsMatchAsync()
        {
            if (_consentManager.IsConsentScheduled &&
                !_voipManager.IsBound)
            {
                return Task.FromResult(true);
            }

            return Task.FromResult(false);
        }

        public async Task<bool> ExecuteAsync()
        {
            try
            {
                // Reset and subscribe before starting the request, so a WillExit raised during the
                // request call is not missed.
                _consentUiDidReportWillExit = false;
                _consentManager.WillExit += ConsentContextInstance_WillExit;

                if (_consentManager.IsConsentScheduled)
                {
                    _consentManager.BeginScheduledConsentRequest();
                }
                else
                {
                    await _consentManager.RequestConsentAsync(ConsentState.Consented, true);
                }

                if (!_consentUiDidReportWillExit)
                {
                    // WaitOne blocks a thread-pool thread instead of the caller; 3 * 1000 gives a
                    // 3000 ms pause after the UI reports it will exit.
                    await Task.Run(() =>
                    {
                        _uiWillExitSignal.WaitOne();
                    });
                    await Task.Delay(3 * 1000);
                }

                _consentManager.WillExit -= ConsentContextInstance_WillExit;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        void ConsentContextInstance_WillExit(object sender, EventArgs e)
        {
            _consentUiDidReportWillExit = true;
            _uiWillExitSignal.Set();
        }
    }
}
