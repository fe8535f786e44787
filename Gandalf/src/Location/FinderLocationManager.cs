/*
 * Stores a position on a hearing instrument when its connection state changes, by watching the
 * State property of each instrument in the hearing system that is current at construction. On each
 * state change it checks demo mode, internet and geolocation availability, entry-flow completion,
 * and whether this change is new for that side. If every check passes, it asks the location
 * manager for a position and stores it as that instrument's LastKnownLocation. A dictionary keyed
 * by side keeps the last handled state between events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Gandalf.EntryFlow;
using Gandalf.Location.Legacy;
using CyveZo.App.Common;
using CyveZo.App.Common.Extensions;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;

namespace Gandalf.Location
{
    public class FinderLocationManager : IManager
    {
        private readonly Persistence.IPersistenceManager _persistenceManager;
        private readonly IHearingModel _hearingModel;
        private IHearingSystem _hearingSystem;
        private readonly ILocationManager _locationManager;
        private readonly IEntryFlowManager _entryFlowManager;

        /// <summary>
        /// Last connection state handled per side; both sides start as Connected, so a first
        /// Disconnected event counts as a change.
        /// </summary>
        private Dictionary<HearingInstrumentSide, HearingInstrumentState> _hiLastConnectionStates;

        public FinderLocationManager(Persistence.IPersistenceManager persistenceManager, ILocationManager locationManager, IHearingModel hearingModel, IEntryFlowManager entryFlowManager)
        {
            _persistenceManager = persistenceManager ?? throw new ArgumentNullException(nameof(persistenceManager));
            _locationManager = locationManager ?? throw new ArgumentNullException(nameof(locationManager));
            _hearingModel = hearingModel ?? throw new ArgumentNullException(nameof(hearingModel));
            _entryFlowManager = entryFlowManager ?? throw new ArgumentNullException(nameof(entryFlowManager));

            Init();
        }

        private void AttachToHearingSystem(IHearingSystem newHearingSystem)
        {
            _hearingSystem = newHearingSystem;
            // Each instrument's PropertyChanged goes to HiPropertyChanged, which reacts only to
            // State.
            _hearingSystem.Instruments.ForEach(hi => hi.PropertyChanged += HiPropertyChanged);
        }

        private void Init()
        {
            _hiLastConnectionStates = new Dictionary<HearingInstrumentSide, HearingInstrumentState>()
            {
                { HearingInstrumentSide.Left, HearingInstrumentState.Connected },
                { HearingInstrumentSide.Right, HearingInstrumentState.Connected },
            };

            AttachToHearingSystem(_hearingModel.CurrentHearingSystem);
        }

        private void HiPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            IHearingInstrument hi = sender as IHearingInstrument;

            if (e.PropertyName == nameof(IHearingInstrument.State))
            {
                SetLocation(hi);
            }
        }

        private void SetLocation(IHearingInstrument hearingInstrument)
        {
            if (ShouldSetLastKnownLocation(hearingInstrument))
            {
                SetLastKnownLocation(hearingInstrument);
            }
        }

        private bool ShouldSetLastKnownLocation(IHearingInstrument hearingInstrument)
        {
            if (_hearingModel.DemoMode)
            {
                return false;
            }
            if (!_locationManager.IsInternetConnectedAndGeolocationEnabled)
            {
                return false;
            }
            if (!_entryFlowManager.IsEntryFlowCompleted)
            {
                return false;
            }
            // Kept last because it updates _hiLastConnectionStates; when demo mode, connectivity
            // or entry flow stops the call earlier, the stored side state stays unchanged.
            if (!IsCorrectHiStateForSetLocation(hearingInstrument))
            {
                return false;
            }
            return true;
        }

        private bool IsCorrectHiStateForSetLocation(IHearingInstrument hearingInstrument)
        {
            // Only the settled Connected and Disconnected states are handled; any other state
            // returns here without touching the stored state.
            if (hearingInstrument.State != HearingInstrumentState.Connected && hearingInstrument.State != HearingInstrumentState.Disconnected)
            {
                return false;
            }

            // True when that side's instrument has no LastKnownLocation set yet.
            bool isSideLastKnownLocationInitialized = !_hearingSystem.Instruments.FirstOrDefault(hi => hi.Side == hearingInstrument.Side).LastKnownLocation.IsSet;
            bool HiStateHasChangedSinceLastStateWasHandled = hearingInstrument.State != _hiLastConnectionStates[hearingInstrument.Side];

            // Worked cases: with Connected stored and a location already set, Disconnected is
            // stored and the method returns false, so nothing is written; a following Connected is
            // stored and returns true; a repeated Connected returns false without updating.
            if (isSideLastKnownLocationInitialized || HiStateHasChangedSinceLastStateWasHandled)
            {
                _hiLastConnectionStates[hearingInstrument.Side] = hearingInstrument.State;

                // A missing location always leads to a write, whatever the state; otherwise only a
                // change to Connected does.
                return isSideLastKnownLocationInitialized || hearingInstrument.State == HearingInstrumentState.Connected;
            }

            return false;
        }

        /// <summary>
        /// async void, started from the event handler without being awaited, so the handler does
        /// not wait for the position lookup.
        /// </summary>
        private async void SetLastKnownLocation(IHearingInstrument hearingInstrument)
        {
            Place lastKnownPlace = await GetCurrentLocation();

            // Nothing is written when no position was obtained, so the previous location stays in
            // place.
            if (!lastKnownPlace.IsSet)
            {
                return;
            }

            Logger.Trace($"SetLastKnownLocation: {hearingInstrument.Side} set to {lastKnownPlace}");
            hearingInstrument.LastKnownLocation = lastKnownPlace;
        }

        private async Task<Place> GetCurrentLocation()
        {
            // Starts from Place.Default(); if GetPosAsync returns null the place is returned as
            // created, and the caller checks IsSet.
            var currentPlace = Place.Default();
            
            Position pos = await _locationManager.GetPosAsync();
            if (pos != null)
            {
                currentPlace.Latitude = pos.Latitude;
                currentPlace.Longitude = pos.Longitude;
                // The timestamp is the local time at which the lookup finished.
                currentPlace.Timestamp = DateTimeOffset.Now;
            }

            return currentPlace;
        }

        public void OnManagerSystemReady()
        {
        }

        public void OnManagerSystemShutdown()
        {
        }

        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<FinderLocationManager>();
    }
}
