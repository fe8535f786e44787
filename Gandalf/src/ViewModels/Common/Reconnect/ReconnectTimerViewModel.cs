/*
 * Watchdog that raises WatchDogTimerTimedOut when its timer expires without a reset. The timer
 * restarts whenever the view appears and stops when it disappears; callers postpone expiry by
 * calling ConnectionWatchDogReset. Each reset discards the current timer and builds a new one,
 * which is how a changed timeout takes effect.
 */
using System;
using MvvmCross.ViewModels;
using CyveZo.App.Common;
using CyveZo.App.Common.Extensions;
using CyveZo.XPlatform.Logging;

namespace Gandalf.ViewModels.Common.Reconnect
{
    public class ReconnectTimerViewModel : MvxViewModel
    {
        /// <summary>
        /// Seconds; converted to milliseconds at each timer creation, so 15 becomes 15000 ms.
        /// </summary>
        private const float WatchDogTimeOutDefault = 15;
        
        private bool _isDisposed;
        private Timer _watchDogTimer;
        private float _connectionWatchDogTimeOut;
        
        /// <summary>
        /// Write-only. Applies at once to a running timer by resetting it; otherwise the next start
        /// picks it up.
        /// </summary>
        public float ConnectionWatchDogTimeOut
        {
            set
            {
                _connectionWatchDogTimeOut = value;
                if (_watchDogTimer != null && _watchDogTimer.TimerRunning)
                {
                    ConnectionWatchDogReset();
                }
            }
        }

        public event EventHandler WatchDogTimerTimedOut;


        public ReconnectTimerViewModel()
        {
            // Set before the timer exists, so the running check in the setter is skipped.
            ConnectionWatchDogTimeOut = WatchDogTimeOutDefault;
            
            _watchDogTimer = new Timer(TimeSpan.FromMilliseconds(_connectionWatchDogTimeOut * 1000));
            _watchDogTimer.timerExpired += ConnectionStatusTimedOut;
        }

        public override void ViewAppearing()
        {
            base.ViewAppearing();
            ConnectionWatchDogReset();
        }

        public override void ViewDisappeared()
        {
            base.ViewDisappeared();
            ConnectionWatchDogStop();
        }

        private void ConnectionWatchDogStart()
        {
            if (_watchDogTimer == null)
            {
                _watchDogTimer = new Timer(TimeSpan.FromMilliseconds(_connectionWatchDogTimeOut*1000));
                _watchDogTimer.timerExpired += ConnectionStatusTimedOut;
            }

            _watchDogTimer.StartTimer();
        }

        public void ConnectionWatchDogReset()
        {
            // Stop nulls the timer, so the following start always creates a fresh one with the
            // current timeout and a new handler subscription.
            ConnectionWatchDogStop();
            ConnectionWatchDogStart();
        }

        private void ConnectionWatchDogStop()
        {
            if (_watchDogTimer == null)
            {
                return;
            }
            _watchDogTimer.StopTimer();
            _watchDogTimer = null;
        }

        private void ConnectionStatusTimedOut(object sender, EventArgs e)
        {
            WatchDogTimerTimedOut.Raise(this, EventArgs.Empty);
        }
    }
}
