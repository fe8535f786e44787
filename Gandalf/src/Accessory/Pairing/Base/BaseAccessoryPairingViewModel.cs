/*
 * Base for full-screen pairing steps. The constructor registers the instance as the current view
 * model with the flow navigation manager. Prepare sets up the navigation bar. The back button is
 * delegated to that manager, and the cancel button is turned into a flow event rather than
 * navigating directly. A single optional timer lets subclasses react to a timeout by overriding
 * TimerExpired.
 */
using System;
using System.Threading.Tasks;
using Gandalf.Accessory.Demo;
using Gandalf.Accessory.Pairing.Interfaces;
using Gandalf.ViewModels.Base;
using Gandalf.ViewModels.Common;
using MvvmCross.Navigation;
using CyveZo.App.Common;
using CyveZo.App.Common.Logging;

namespace Gandalf.Accessory.Pairing.Base
{
    public abstract class BaseAccessoryPairingViewModel : BaseStandardViewModel<AccessoryPairingViewModelParameters>
    {
        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<BaseAccessoryPairingViewModel>();

        protected IAccessoryPairingManager _accessoryPairingManager;

        private Timer _timer;

        protected IDemoAccessoryManager _demoAccessoryManager;


        public override AccessoryPairingViewModelParameters Parameter { get; set; }


        protected BaseAccessoryPairingViewModel(IMvxNavigationService navigationService, IAccessoryPairingManager accessoryPairingManager, IDemoAccessoryManager demoAccessoryManager)
            : base(navigationService)
        {
            _demoAccessoryManager = demoAccessoryManager ?? throw new ArgumentNullException(nameof(demoAccessoryManager));
            _accessoryPairingManager = accessoryPairingManager ?? throw new ArgumentNullException(nameof(accessoryPairingManager));
            // Done in the constructor, so every new pairing screen becomes current before Prepare
            // or any navigation callback.
            _accessoryPairingManager.FlowNavigationManager.RegisterViewModelAsCurrent(this);
        }

        public override void Prepare(AccessoryPairingViewModelParameters parameter)
        {
            base.Prepare(parameter);
            // Read once at Prepare time; a later change in BackButtonIsEnabled does not update an
            // already prepared screen.
            LeftNavigationBarActionVisible = _accessoryPairingManager.FlowNavigationManager.BackButtonIsEnabled;
            // The right item is the cancel action, shown on every pairing screen.
            RightNavigationBarActionVisible = true;
            Parameter = parameter;
        }

        #region Observable properties

        // Transient properties

        private ActivityIndicatorViewModel _activityIndicator;
        public virtual ActivityIndicatorViewModel ActivityIndicator
        {
            get
            {
                return _activityIndicator;
            }
            protected set
            {
                SetProperty(ref _activityIndicator, value);
            }
        }

        private bool _isProgressing;
        public virtual bool IsProgressing
        {
            get
            {
                return _isProgressing;
            }
            protected set
            {
                SetProperty(ref _isProgressing, value);
            }
        }

        protected override Task DoLeftNavigationBarCommand()
        {
            // The flow manager decides where back leads, so screens do not navigate back
            // themselves.
            _accessoryPairingManager.FlowNavigationManager.BackButtonTapped();
            return Task.CompletedTask;
        }

        protected override Task DoRightNavigationBarCommand()
        {
            // Raises an event instead of closing, so whoever listens can ask for confirmation or
            // stop the flow.
            _accessoryPairingManager.FlowNavigationEvents.RaiseUserTappedCancelPairingNavigationBarItem();
            return Task.CompletedTask;
        }

        #endregion Observable properties

        #region Timer

        protected virtual void StartTimer(TimeSpan time)
        {
            // Stopping first keeps at most one timer per screen; calling StartTimer again restarts
            // the countdown with the new duration.
            StopTimer();
            Logger.Trace($"{GetType()} started the timer");
            _timer = new Timer(time);
            // Removing before adding keeps the handler attached at most once.
            _timer.timerExpired -= Timer_TimerExpired;
            _timer.timerExpired += Timer_TimerExpired;
            _timer.Restart();
        }

        protected virtual void Timer_TimerExpired(object sender, EventArgs e)
        {
            TimerExpired();
        }

        /// <summary>
        /// Safe to call when no timer runs; it returns early.
        /// </summary>
        protected virtual void StopTimer()
        {
            if (_timer == null)
            {
                return;
            }

            Logger.Trace($"{GetType()} stopped the timer");
            // Detaching first means this screen gets no further expiry from the old timer, and
            // clearing the field makes a repeated StopTimer a no-op.
            _timer.timerExpired -= Timer_TimerExpired;
            _timer.StopTimer();
            _timer = null;
        }

        /// <summary>
        /// Only logs here; subclasses override it to act on the timeout.
        /// </summary>
        protected virtual void TimerExpired()
        {
            Logger.Trace($"{GetType()} timer expired");
        }

        #endregion Timer
    }
}
