using System;
using System.Threading.Tasks;
using Gandalf.Managers;
using CyveZo.App.Model.Managers;

namespace Gandalf.Services.StartupService
{
    public class StartupService : IStartupService
    {
        public StartupService(IStartupManager startupManager, IAppStateManager appStateManager, TimeSpan startupDelay)
        {
            if (startupManager == null)
            {
                throw new ArgumentNullException("startupManager");
            }

            if (appStateManager == null)
            {
                throw new ArgumentNullException("appStateManager");
            }

            _startupManager = startupManager;
            _appStateManager = appStateManager;
            _startupDelay = startupDelay;

            ResetAndInit();
        }

        /// <summary>
        /// Removes both handlers before re-adding one, so calling this again never leaves duplicate
        /// subscriptions. The confirmed handler is re-added only after the startup delay.
        /// </summary>
        public void ResetAndInit()
        {
            _appStateManager.AppStateConfirmed -= AppStateConfirmed;
            _appStateManager.AppStateChanged -= AppStateChanged;
            _appStateManager.AppStateChanged += AppStateChanged;
        }

        private void AppStateChanged(object sender, AppStateChangedEventArgs e)
        {
            if (e.New.IsAppActive && e.New.IsAppFocused)
            {
                // Unsubscribed at once, so a further active-and-focused change cannot start a
                // second delayed start.
                _appStateManager.AppStateChanged -= AppStateChanged;
                DelayedStart(_startupDelay);
            }
        }

        private void AppStateConfirmed(object sender, AppStateChangedEventArgs e)
        {
            if (e.New.IsAppActive && e.New.IsAppFocused)
            {
                RunStartupManager();
            }
        }

        private async Task DelayedStart(TimeSpan delay)
        {
            // Delay the startup manager initialisation a bit, to allow time for other startupwork, e.g. the HearingModel needs to initialse its mssgs collection
            await _appStateManager.WaitAsync(delay).ContinueWith((t) => { _appStateManager.AppStateConfirmed += AppStateConfirmed; }); // Ensure that App are displayed and it is not a fast app switch and that AppFocus is taken from the OS before continue startup sequence

            // Runs once after the delay, independent of any later confirmation.
            RunStartupManager();
        }

        private void RunStartupManager()
        {
            _startupManager.Start();
        }

        private readonly IStartupManager _startupManager;
        private readonly IAppStateManager _appStateManager;
        private readonly TimeSpan _startupDelay;
    }
}
