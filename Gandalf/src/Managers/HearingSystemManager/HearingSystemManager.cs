/*
 * Follows the hearing model's current hearing system and turns instrument state changes into
 * Connected, Connecting and Disconnected events. When the current system changes, the
 * subscriptions move from the old system's instruments to the new one's, ConnectedState resets to
 * Disconnected, and the new system is evaluated. Each evaluation goes through
 * UpdateConnectedState, which sorts the system into fully, partly or not connected and reports
 * whether that differs from before. Only a change raises an event. Partial connection arms a
 * DelayedAction that raises Connected after Timeout, unless full connection or disconnection
 * cancels it first.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using CyveZo.App.Model;
using CyveZo.App.Model.Helpers;


namespace Gandalf.Managers.HearingSystemManager
{
    public class HearingSystemManager : IHearingSystemManager
    {
        private readonly IHearingModel _hearingModel;

        /// <summary>
        /// The partial-connection fallback defaults to 20 seconds.
        /// </summary>
        public HearingSystemManager(IHearingModel hearingModel) : this(hearingModel, TimeSpan.FromSeconds(20))
        { }

        private readonly DelayedAction _delayedAction = new DelayedAction();

        public HearingSystemManager(IHearingModel hearingModel, TimeSpan timeout)
        {
            Timeout = timeout;

            ConnectedState = HearingSystemConnectedState.Disconnected;

            _hearingModel = hearingModel ?? throw new ArgumentNullException(nameof(hearingModel));

            // After the subscriptions are moved, a non-null new system is evaluated at once, so it
            // raises an event if it is already connected.
            _hearingModel.CurrentHearingSystemChanged += async (_, newHearingSystem) =>
            {
                await HearingModelCurrentHearingSystemChangedAsync(_, newHearingSystem);
                
                if (newHearingSystem != null)
                {
                    await WaitForHearingSystemFullyConnectedAsync(newHearingSystem);
                }
            };
            
            // With a null old system the method reaches no await, so it finishes synchronously and
            // the subscriptions exist before the state is computed below.
            _ = HearingModelCurrentHearingSystemChangedAsync(null, _hearingModel.CurrentHearingSystem);  // Trigger initial setup
            // The initial state is recorded without raising any event.
            UpdateConnectedState(_hearingModel.CurrentHearingSystem);
        }

        public TimeSpan Timeout { get; set; }

        #region Public Properties

        public HearingSystemConnectedState ConnectedState { get; private set; }

        #endregion

        #region HearingSystem Event Handling

        public event EventHandler<HearingSystemEventArgs> HearingSystemConnected;

        public event EventHandler<HearingSystemEventArgs> HearingSystemConnecting;

        public event EventHandler<HearingSystemEventArgs> HearingSystemDisconnected;

        #endregion

        private async Task HearingModelCurrentHearingSystemChangedAsync(IHearingSystem oldHearingSystem, IHearingSystem newHearingSystem)
        {
            if (oldHearingSystem != null)
            {
                oldHearingSystem.HearingSystemConfigurationChanged -= HearingSystemConfigurationChanged;

                foreach (IHearingInstrument hearingInstrument in oldHearingSystem.Instruments)
                {
                    hearingInstrument.PropertyChanged -= HearingInstrumentPropertyChanged;
                }

                // Cancels a pending fallback so it cannot raise Connected for a system that is no
                // longer current.
                await _delayedAction.CancelAsync();
            }

            // Reset so the next evaluation of the new system counts as a change and raises
            // an event, unless it is still disconnected.
            ConnectedState = HearingSystemConnectedState.Disconnected;

            if (newHearingSystem != null)
            {
                newHearingSystem.HearingSystemConfigurationChanged += HearingSystemConfigurationChanged;
                
                foreach (IHearingInstrument hearingInstrument in newHearingSystem.Instruments)
                {
                    hearingInstrument.PropertyChanged += HearingInstrumentPropertyChanged;
                }
            }
        }

        private void HearingSystemConfigurationChanged(HearingSystemConfiguration hearingSystemConfiguration)
        {}

        private async Task HearingInstrumentPropertyChangedAsync(object sender, PropertyChangedEventArgs e)
        {
            if (sender is IHearingInstrument instrument)
            {
                // Only State changes trigger an evaluation, and they evaluate the model's current
                // system rather than the sender's.
                if (e.PropertyName == nameof(HearingInstrument.State))
                {
                    await WaitForHearingSystemFullyConnectedAsync(_hearingModel.CurrentHearingSystem);
                }
            }
        }

        /// <summary>
        /// Full or no connection is reported at once; a change to partial connection
        /// arms a timer that reports Connected after Timeout anyway, e.g. after 20 seconds by
        /// default, if only one aid comes up.
        /// </summary>
        private async Task WaitForHearingSystemFullyConnectedAsync(IHearingSystem hearingSystem)
        {
            // When the state is unchanged, the method returns without raising anything or touching
            // the timer, so a fallback armed earlier keeps running.
            if (UpdateConnectedState(hearingSystem))
            {
                switch (ConnectedState)
                {
                    case HearingSystemConnectedState.Disconnected:
                        await OnHearingSystemDisconnected(hearingSystem);
                        return;
                    
                    case HearingSystemConnectedState.PartialConnected:
                        // Connecting falls through to arm the timer, while the other two states
                        // return before reaching it.
                        OnHearingSystemConnecting(hearingSystem);
                        break;
                    
                    case HearingSystemConnectedState.FullConnected:
                        await OnHearingSystemConnected(hearingSystem);
                        return;
                }
            }
            else
            {
                return;
            }

            // The fallback raises Connected while ConnectedState is still PartialConnected. For
            // example, the left aid comes up, Connecting fires now, and Connected fires 20 s later
            // if the right aid never connects. A later full connection still counts as a change
            // and raises Connected again.
            _delayedAction.ExecuteDelayed(Timeout, async () => await OnHearingSystemConnected(hearingSystem));
        }

        protected async Task OnHearingSystemConnected(IHearingSystem hearingSystem)
        {
            // Cancelling first stops a pending fallback from raising a second Connected.
            await _delayedAction.CancelAsync();
            HearingSystemConnected?.Invoke(this, new HearingSystemEventArgs(
                hearingSystem: hearingSystem,
                connectedState: ConnectedState,
                isLiveSystem: hearingSystem == _hearingModel.LiveHearingSystem));
        }

        protected void OnHearingSystemConnecting(IHearingSystem hearingSystem)
        {
            HearingSystemConnecting?.Invoke(this, new HearingSystemEventArgs(
                hearingSystem: hearingSystem,
                connectedState: ConnectedState,
                isLiveSystem: hearingSystem == _hearingModel.LiveHearingSystem));
        }

        protected async Task OnHearingSystemDisconnected(IHearingSystem hearingSystem)
        {
            await _delayedAction.CancelAsync();
            HearingSystemDisconnected?.Invoke(this, new HearingSystemEventArgs(
                hearingSystem: hearingSystem,
                connectedState: ConnectedState,
                isLiveSystem: hearingSystem == _hearingModel.LiveHearingSystem));
        }

        /// <summary>
        /// Full connection is checked first, so a fully connected system is never classed as
        /// partial. It returns true only when the class differs from ConnectedState, and stores the
        /// new class. For example, going from Partial to Full gives true and sets FullConnected.
        /// </summary>
        protected bool UpdateConnectedState(IHearingSystem hearingSystem)
        {
            if (hearingSystem.HearingSystemFullyConnected())
            {
                if (ConnectedState != HearingSystemConnectedState.FullConnected)
                {
                    ConnectedState = HearingSystemConnectedState.FullConnected;
                    return true;
                }
                
                return false;
            }

            if (hearingSystem.AnyConnectedHearingInstruments())
            {
                if (ConnectedState != HearingSystemConnectedState.PartialConnected)
                {
                    ConnectedState = HearingSystemConnectedState.PartialConnected;
                    return true;
                }

                return false;
            }

            if (ConnectedState != HearingSystemConnectedState.Disconnected)
            {
                ConnectedState = HearingSystemConnectedState.Disconnected;
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// This is async void because PropertyChanged handlers return void, so whoever raises the
        /// event does not wait for the evaluation to finish.
        /// </summary>
        private async void HearingInstrumentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            await HearingInstrumentPropertyChangedAsync(sender, e);
        }
    }
}
