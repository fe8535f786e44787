/*
 * Turns changes in the hearing model, its left and right instruments, the program manager, the
 * persisted user settings and the connection discovery state into model messages. Each handler
 * builds a fresh ModelMapper over the current hearing system and sends the result through
 * deviceManager.ConnectionManager, either as a complete model or as a partial model for the
 * affected keys. Subscriptions to the hearing system's instruments and to the selected program are
 * kept in fields, and they are swapped as the system, connection state or program selection
 * changes. Cached setting values and the last sent program indices and favorite id let handlers
 * send only what changed.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading.Tasks;

using MvvmCross;
using CyveZo.App.Common;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;
using Gandalf.Home.SmartAdjust;
using Gandalf.Managers;
using Persistence;
using Gandalf.Startup;

namespace Gandalf.Wearables
{
    public class ModelObserver
    {
        #region Fields

        /// <summary>
        /// Used only when the third and last attempt in OnProgramChanged fails.
        /// </summary>
        private static readonly ILogger logger = LogProvider.LogManager.GetLogger<ModelObserver>();

        private readonly IDeviceManager deviceManager;
        private readonly IDeviceProtocol deviceProtocol;
        /// <summary>
        /// Every ModelMapper is built over this model's CurrentHearingSystem at the moment a
        /// message is built.
        /// </summary>
        private IHearingModel hearingModel;
        /// <summary>
        /// The system whose Left and Right instruments currently carry
        /// OnHearingInstrumentPropertyChanged; program attach and detach, and the paired program
        /// lookup, read from this field.
        /// </summary>
        private IHearingSystem hearingSystem;
        private ISmartAdjustmentManager smartManager;
        private IPersistenceManager persistenceManager;
        private IProgramManager programManager;
        private IConnectionManager connectionManager;
        /// <summary>
        /// Last known values of the persisted settings; OnUserSettingChanged compares fresh reads
        /// against them so that only changed settings produce messages.
        /// </summary>
        private bool entryFlowCompletedCachedValue;
        /// <summary>
        /// Gates only OnHearingInstrumentPropertyChanged; every other handler sends regardless of
        /// this flag.
        /// </summary>
        private bool sendUpdateNotifications = true;
        /// <summary>
        /// The initializers here are replaced in the constructor; null is a distinct state, so a
        /// cleared setting differs from both true and false.
        /// </summary>
        private bool? watchSettingsDigitalCrownCachedValue = true;
        private bool? watchSettingsHapticFeedbackCachedValue = false;
        private bool? watchSettingsSoundEnhancerCachedValue = false;
        /// <summary>
        /// int.MinValue marks "nothing sent yet". Real values are ushort program indices (0 to
        /// 65535) and -1 for "no favorite", so the first HandleOnProgramChanged always sees a
        /// difference.
        /// </summary>
        private int CurrentlySelectedLeftProgramIndex = int.MinValue;
        private int CurrentlySelectedRightProgramIndex = int.MinValue;
        private int CurrentlySelectedFavoriteId = int.MinValue;

        #endregion Fields

        #region Life cycle

        /// <summary>
        /// Resolves four dependencies by blocking on their tasks, so construction stalls the
        /// calling thread until each is available; a faulted task surfaces from Wait as an
        /// AggregateException.
        /// </summary>
        public ModelObserver()
        {
            var deviceManagerResult = Singleton.Get<IDeviceManager>();
            deviceManagerResult.Wait();
            deviceManager = deviceManagerResult.Result;
            var deviceProtocolResult = Singleton.Get<IDeviceProtocol>();
            deviceProtocolResult.Wait();
            deviceProtocol = deviceProtocolResult.Result;
            var persistenceManagerResult = Singleton.Get<IPersistenceManager>();
            persistenceManagerResult.Wait();
            persistenceManager = persistenceManagerResult.Result;
            var connectionManagerResult = Singleton.Get<IConnectionManager>();
            connectionManagerResult.Wait();
            connectionManager = connectionManagerResult.Result;
            // Any non-None idle status re-attaches the handlers of the current program.
            connectionManager.DiscoverStateChanged += OnConnectionManagerDiscoverStateChanged;

            // An unset entry-flow setting reads as false here, matching the non-nullable read in
            // OnUserSettingChanged.
            entryFlowCompletedCachedValue = persistenceManager.GetUserSettingAsBool("settings.entry.flow.completed");

            // If value is not set, set _DigitalCrownCachedValue = true and persist value. Default is always checked from the Watch side
            // The should only matter for first-time pairing
            watchSettingsDigitalCrownCachedValue = persistenceManager.GetUserSettingAsBoolNullable("crown_adjustment_preference");
            // Only an absent value is defaulted; a stored false is kept as it is.
            if (!watchSettingsDigitalCrownCachedValue.HasValue)
            {
                watchSettingsDigitalCrownCachedValue = true;
                persistenceManager.SetUserSetting("crown_adjustment_preference", true);
            }

            // Override any previously set value for this feature so it will default be disabled at all times
            watchSettingsHapticFeedbackCachedValue = persistenceManager.GetUserSettingAsBoolNullable("haptic_feedback_preference");
            // The value just read is discarded, so the cache and the stored setting are both false
            // after construction; a haptic message is sent only once the setting later becomes
            // true or is cleared.
            watchSettingsHapticFeedbackCachedValue = false;
            persistenceManager.SetUserSetting("haptic_feedback_preference", false);

            // If value is not set, set _SoundEnhancerCachedValue = false and persist value. Default is always unchecked from the Watch side
            // The should only matter for first-time pairing
            watchSettingsSoundEnhancerCachedValue = persistenceManager.GetUserSettingAsBoolNullable("sound_enhancer_preference");
            if (!watchSettingsSoundEnhancerCachedValue.HasValue)
            {
                watchSettingsSoundEnhancerCachedValue = false;
                persistenceManager.SetUserSetting("sound_enhancer_preference", false);
            }

            // Attached after the defaults are written and the caches set, so its comparisons start
            // from these values.
            persistenceManager.OnUserSettingChanged += OnUserSettingChanged;

            hearingModel = Mvx.IoCProvider.GetSingleton<IHearingModel>();
            hearingModel.CurrentHearingSystemChanged += OnCurrentHearingSystemChanged;
            hearingModel.PropertyChanged += OnHearingModelPropertyChanged;

            smartManager = Mvx.IoCProvider.GetSingleton<ISmartAdjustmentManager>();

            // Assigns programManager before AttachToHearingSystem subscribes instrument handlers
            // that call into it.
            AttachToProgramManager();
            // Sends the initial complete model. It dereferences Left and Right, so the current
            // hearing system must exist with both sides present.
            AttachToHearingSystem(hearingModel.CurrentHearingSystem);
        }

        #endregion Life cycle

        #region Methods

        public void EnableUpdateNotifications()
        {
            // Changes that arrived while notifications were disabled are dropped rather than
            // queued, so nothing is replayed here.
            sendUpdateNotifications = true;
        }

        public void DisableUpdateNotifications()
        {
            sendUpdateNotifications = false;
        }

        /// <summary>
        /// Ignores which setting the event names: all four are re-read on every change, and each
        /// one that differs from its cache sends its own partial message. For example, with the
        /// crown cache true and the stored value now false, the cache becomes false and one
        /// SettingsCrownUsed message is sent.
        /// </summary>
        private void OnUserSettingChanged(object sender, UserSettingsChangedEventArgs e)
        {
            // Gets the current value. If the value isnt set at all, it should be false.
            bool entryFlowCompletedCurrentValue = persistenceManager.GetUserSettingAsBool("settings.entry.flow.completed");
            // Nullable reads, so a setting that has been removed (null) still differs from a
            // cached true or false and triggers a message.
            bool? crownUsedCurrentValue = persistenceManager.GetUserSettingAsBoolNullable("crown_adjustment_preference");
            bool? crownHapticFeedback = persistenceManager.GetUserSettingAsBoolNullable("haptic_feedback_preference");
            bool? soundEnhancerUsedCurrentValue = persistenceManager.GetUserSettingAsBoolNullable("sound_enhancer_preference");

            if (entryFlowCompletedCurrentValue != entryFlowCompletedCachedValue)
            {
                entryFlowCompletedCachedValue = entryFlowCompletedCurrentValue;
                var modelMapper = new ModelMapper(hearingModel.CurrentHearingSystem);
                // Only the key is handed to the mapper; the cached value is not passed along.
                Message entryFlowCompletedMessage = modelMapper.BuildPartialModelMessageForKey(ModelKey.EntryFlowCompleted);
                deviceManager.ConnectionManager.SubmitMessage(entryFlowCompletedMessage, MessageType.PartialModel);
            }

            if (crownUsedCurrentValue != watchSettingsDigitalCrownCachedValue)
            {
                watchSettingsDigitalCrownCachedValue = crownUsedCurrentValue;
                var modelMapper = new ModelMapper(hearingModel.CurrentHearingSystem);
                Message crownUsedMessage = modelMapper.BuildPartialModelMessageForKey(ModelKey.SettingsCrownUsed);
                deviceManager.ConnectionManager.SubmitMessage(crownUsedMessage, MessageType.PartialModel);
            }

            if (crownHapticFeedback != watchSettingsHapticFeedbackCachedValue)
            {
                watchSettingsHapticFeedbackCachedValue = crownHapticFeedback;
                var modelMapper = new ModelMapper(hearingModel.CurrentHearingSystem);
                Message crownHapticFeedbackMessage = modelMapper.BuildPartialModelMessageForKey(ModelKey.SettingsCrownHapticFeedback);
                deviceManager.ConnectionManager.SubmitMessage(crownHapticFeedbackMessage, MessageType.PartialModel);
            }

            if (soundEnhancerUsedCurrentValue != watchSettingsSoundEnhancerCachedValue)
            {
                watchSettingsSoundEnhancerCachedValue = soundEnhancerUsedCurrentValue;
                var modelMapper = new ModelMapper(hearingModel.CurrentHearingSystem);
                Message showSoundEnhancerMessage = modelMapper.BuildPartialModelMessageForKey(ModelKey.SettingsShowSoundEnhancer);
                deviceManager.ConnectionManager.SubmitMessage(showSoundEnhancerMessage, MessageType.PartialModel);
            }
        }

        private void OnCurrentHearingSystemChanged(IHearingSystem oldHearingSystem, IHearingSystem newHearingSystem)
        {
            // The old system must be non-null because its sides are dereferenced.
            DetachFromHearingSystem(oldHearingSystem);
            // This call already sends one complete model; a second one follows below once the
            // program is re-attached.
            AttachToHearingSystem(newHearingSystem);

            // The pattern matches only a non-null index, so nothing is attached while no program
            // is selected.
            if (programManager.GetCurrentSelectedProgramIndex() is { } programIndex)
            {
                AttachToProgramWithIndex((int)programIndex);
            }

            var modelMapper = new ModelMapper(hearingModel.CurrentHearingSystem);
            Message message = modelMapper.BuildCompleteModelMessage();
            deviceManager.ConnectionManager.SubmitMessage(message, MessageType.CompleteModel);
        }

        private void OnHearingModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any other property name is ignored.
            if (e.PropertyName == nameof(IHearingModel.DemoMode))
            {
                var modelMapper = new ModelMapper(hearingModel.CurrentHearingSystem);
                Message demoModePartialModelMessage = modelMapper.BuildPartialModelMessageForKey(ModelKey.DemoMode);
                deviceManager.ConnectionManager.SubmitMessage(demoModePartialModelMessage, MessageType.PartialModel);
            }
        }

        /// <summary>
        /// Removing before adding keeps exactly one subscription per handler: with one already
        /// attached the pair leaves one, and with none the removal does nothing and the add creates
        /// one. Called from discovery changes, instrument state changes and mix-in changes.
        /// </summary>
        public void AttachToCurrentProgram()
        {
            if (programManager.GetCurrentSelectedProgramIndex() is { } programIndex)
            {
                DetachFromProgramWithIndex((int)programIndex);
                AttachToProgramWithIndex((int)programIndex);
            }
        }

        private void AttachToHearingSystem(IHearingSystem newHearingSystem)
        {
            // The field is replaced before subscribing, so later program attach calls resolve
            // instruments against the new system.
            hearingSystem = newHearingSystem;
            hearingSystem.Left.PropertyChanged += OnHearingInstrumentPropertyChanged;
            hearingSystem.Right.PropertyChanged += OnHearingInstrumentPropertyChanged;

            // Built over the system passed in rather than hearingModel.CurrentHearingSystem.
            var modelMapper = new ModelMapper(hearingSystem);
            Message message = modelMapper.BuildCompleteModelMessage();
            deviceManager.ConnectionManager.SubmitMessage(message, MessageType.CompleteModel);
        }

        private void DetachFromHearingSystem(IHearingSystem oldHearingSystem)
        {
            oldHearingSystem.Left.PropertyChanged -= OnHearingInstrumentPropertyChanged;
            oldHearingSystem.Right.PropertyChanged -= OnHearingInstrumentPropertyChanged;
        }

        private void OnConnectionManagerDiscoverStateChanged(ConnectionManagerDiscoverState discoverState, ConnectionManagerDiscoverIdleStatus discoverIdleStatus)
        {
            // discoverState is not consulted; only the idle status decides.
            if (discoverIdleStatus is not ConnectionManagerDiscoverIdleStatus.None)
            {
                AttachToCurrentProgram();
            }
        }

        private void AttachToProgramWithIndex(int programIndex)
        {
            // -1 means no program; any other value must still pass CheckHIAndProgramIndex against
            // the connected instrument's program list.
            if (programIndex != -1)
            {
                IHearingInstrument hearingInstrument = hearingSystem.GetConnectedHearingInstrument();
                if (CheckHIAndProgramIndex(hearingInstrument, programIndex))
                {
                    IProgram program = hearingInstrument.AllPrograms[programIndex];
                    program.CurrentFeatureValuesChanged += OnProgramCurrentFeatureValuesChanged;

                    // The smart adjustment is looked up by program index and that program's
                    // environment id. DetachFromProgramWithIndex removes the handler from whatever
                    // the same call returns then, so the pair balances only if both calls yield
                    // the same object.
                    smartManager.GetAdjustmentFromEnvironment(programIndex, (int)program.UnifiedEnvironmentId).PropertyChanged += OnSmartAdjustmentPropertyChanged;
                }
            }
        }

        private void DetachFromProgramWithIndex(int programIndex)
        {
            // Mirrors AttachToProgramWithIndex step for step so that each subscription made there
            // has a matching removal.
            if (programIndex != -1)
            {
                IHearingInstrument hearingInstrument = hearingSystem.GetConnectedHearingInstrument();
                if (CheckHIAndProgramIndex(hearingInstrument, programIndex))
                {
                    IProgram program = hearingInstrument.AllPrograms[programIndex];
                    program.CurrentFeatureValuesChanged -= OnProgramCurrentFeatureValuesChanged;

                    smartManager.GetAdjustmentFromEnvironment(programIndex, (int)program.UnifiedEnvironmentId).PropertyChanged -= OnSmartAdjustmentPropertyChanged;
                }
            }
        }

        /// <summary>
        /// Requires a non-empty program list and programIndex &lt; Count. With 4 programs,
        /// indices 0 to 3 pass.
        /// </summary>
        private bool CheckHIAndProgramIndex(IHearingInstrument hearingInstrument, int programIndex)
        {
            var check = false;
            // Only the upper bound is tested, so a negative index other than -1 would pass
            // whenever the list is non-empty; callers screen out -1, and HandleOnProgramChanged
            // passes only values of zero or more.
            if (hearingInstrument != null && hearingInstrument.AllPrograms != null && hearingInstrument.AllPrograms.Count > 0 && programIndex < hearingInstrument.AllPrograms.Count)
            {
                check = true;
            }

            return check;
        }

        private void OnSmartAdjustmentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reacts only to a changed selected definition.
            if (e.PropertyName == nameof(SmartAdjustments.SelectedDefinition))
            {
                var modelMapper = new ModelMapper(hearingModel.CurrentHearingSystem);

                // The program comes from the paired instrument of the field hearingSystem, while
                // the mapper reads hearingModel.CurrentHearingSystem.
                var pairedProgram = hearingSystem.GetPairedHearingInstrument().SelectedProgram;

                Message smartAdjustmentSelectionMessage = modelMapper.BuildPartialProgramMessageForKey(ModelKey.ProgramSmartAdjustmentSelection, pairedProgram);
                // The gain and feature keys are appended to the same message, so one partial
                // message carries the selection and the values.
                CreateGainAndFeatureValuesPackage(modelMapper, smartAdjustmentSelectionMessage);
                deviceManager.ConnectionManager.SubmitMessage(smartAdjustmentSelectionMessage, MessageType.PartialModel);
            }
        }

        private void OnProgramCurrentFeatureValuesChanged()
        {
            // Without a selected program nothing is sent.
            if (programManager.GetCurrentSelectedProgram() != null)
            {
                var modelMapper = new ModelMapper(hearingModel.CurrentHearingSystem);
                // Starts from an empty protocol message that only the seven keys below fill.
                Message featurePackageMessage = deviceProtocol.CreateMessage();
                CreateGainAndFeatureValuesPackage(modelMapper, featurePackageMessage);
                deviceManager.ConnectionManager.SubmitMessage(featurePackageMessage, MessageType.PartialModel);
            }
        }

        /// <summary>
        /// Appends seven keys to the given message via the mapper's appending overload; if either
        /// argument is null it does nothing and no error is raised.
        /// </summary>
        private void CreateGainAndFeatureValuesPackage(ModelMapper modelMapper, Message modelMessage)
        {
            if (modelMapper != null && modelMessage != null)
            {
                _ = modelMapper.BuildPartialModelMessageForKey(ModelKey.Treble, modelMessage);
                _ = modelMapper.BuildPartialModelMessageForKey(ModelKey.Bass, modelMessage);
                _ = modelMapper.BuildPartialModelMessageForKey(ModelKey.SpeechFocus, modelMessage);
                _ = modelMapper.BuildPartialModelMessageForKey(ModelKey.NoiseReduction, modelMessage);
                _ = modelMapper.BuildPartialModelMessageForKey(ModelKey.WindFilter, modelMessage);
                _ = modelMapper.BuildPartialModelMessageForKey(ModelKey.StreamerAttenuationMuted, modelMessage);
                _ = modelMapper.BuildPartialModelMessageForKey(ModelKey.MicrophoneAttenuation, modelMessage);
            }
        }

        private void AttachToProgramManager()
        {
            programManager = Mvx.IoCProvider.GetSingleton<IProgramManager>();
            programManager.AvailableProgramCollectionChanged += OnAvailableProgramsCollectionChanged;
            programManager.AvailableProgramDefinitions.CollectionChanged += OnProgramsCollectionChanged;
            programManager.ProgramSelectionChanged += OnProgramChanged;
        }

        /// <summary>
        /// The first attempt runs at once, the second 500 ms after a failure and the third 5000 ms
        /// after that, about 5.5 s after the first failure. Only the third failure is logged and
        /// rethrown; because this is async void, that exception goes to the synchronization context
        /// rather than back to the code that raised the event.
        /// </summary>
        private async void OnProgramChanged(object sender, EventArgs e)
        {
            try
            {
                HandleOnProgramChanged(e);
            }
            catch (Exception) // Retry
            {
                try
                {
                    await Task.Delay(500);
                    HandleOnProgramChanged(e);
                }
                catch (Exception) // Retry
                {
                    try
                    {
                        await Task.Delay(5000);
                        HandleOnProgramChanged(e);
                    }
                    catch (Exception exc)
                    {
                        logger.Error(exc, $"Exception caught in {nameof(OnProgramChanged)}");
                        throw;
                    }
                }
            }
        }

        private void HandleOnProgramChanged(EventArgs e)
        {
            // Defaults to writing; only WriteToHearingInstrumentEventArgs carrying false
            // suppresses the update.
            bool write = true;
            if (e != null)
            {
                // If WriteToHearingInstrumentEventArgs.WriteToHearingInstrument
                // is set to true the program should be written to the hearing instruments.
                // When set to false, the program is an inactive/unselected program
                // that should not be written to the hearing instruments.

                if (e is WriteToHearingInstrumentEventArgs)
                {
                    write = ((e as WriteToHearingInstrumentEventArgs).WriteToHearingInstrument);
                }
            }

            // Both available positions are checked only against the upper bound of the definitions
            // list.
            if (write && // EventArgs is not about an inactive/unselected current program
                programManager.AvailableProgramDefinitions != null && programManager.AvailableProgramDefinitions.Count > 0 &&
                programManager.AvailableIndexLeft < programManager.AvailableProgramDefinitions.Count &&
                programManager.AvailableIndexRight < programManager.AvailableProgramDefinitions.Count)
            {
                var currentProgramIndex = programManager.GetCurrentSelectedProgramIndex();
                var modelMapper = new ModelMapper(hearingModel.CurrentHearingSystem);
                // Takes the definition's Index rather than the position itself: position 1 holding
                // a definition with Index 4 yields 4. That value is later used as an index into
                // AllPrograms.
                ushort currentleftProgramIndex = programManager.AvailableProgramDefinitions[programManager.AvailableIndexLeft].Index;
                ushort currentRightProgramIndex = programManager.AvailableProgramDefinitions[programManager.AvailableIndexRight].Index;

                // One message gathers every part below and is submitted even if no part was
                // appended.
                Message modelMessage = deviceProtocol.CreateMessage();
                // The ushort values widen to int, so they can never equal the int.MinValue
                // sentinel, and the first call always enters.
                if (currentleftProgramIndex != CurrentlySelectedLeftProgramIndex ||
                    currentRightProgramIndex != CurrentlySelectedRightProgramIndex)
                {
                    //Detach event of the currently selected program
                    if (CurrentlySelectedLeftProgramIndex == CurrentlySelectedRightProgramIndex &&
                        CurrentlySelectedLeftProgramIndex >= 0)
                    {
                        DetachFromProgramWithIndex(CurrentlySelectedLeftProgramIndex);
                    }

                    // Build index 0
                    _ = modelMapper.BuildPartialModelMessageForKey(ModelKey.SelectedProgramIndex0, modelMessage);
                    CurrentlySelectedLeftProgramIndex = currentleftProgramIndex;

                    // Build index 1 and do not attach to the program once more even though it is possible
                    _ = modelMapper.BuildPartialModelMessageForKey(ModelKey.SelectedProgramIndex1, modelMessage);
                    CurrentlySelectedRightProgramIndex = currentRightProgramIndex;

                    // Gain and feature values are appended only when the selection changed.
                    CreateGainAndFeatureValuesPackage(modelMapper, modelMessage);

                    //Attach event of the new selected program
                    if (CurrentlySelectedLeftProgramIndex == CurrentlySelectedRightProgramIndex &&
                        CurrentlySelectedLeftProgramIndex >= 0)
                    {
                        AttachToProgramWithIndex(CurrentlySelectedLeftProgramIndex);
                    }
                }

                // -1 stands for "no favorite".
                var favoriteId = programManager.Favorite == null ? -1 : programManager.Favorite.Id;

                if (favoriteId != CurrentlySelectedFavoriteId)
                {
                    // A previous favorite is deselected only if one was actually sent; the
                    // sentinel means this is the first run.
                    if (CurrentlySelectedFavoriteId != -1 && CurrentlySelectedFavoriteId != int.MinValue)
                    {
                        //There is a currently selected favorite, so we need to deselect it
                        _ = modelMapper.BuildPartialFavoriteMessageForKey(ModelKey.FavoriteIsSelected, CurrentlySelectedFavoriteId, modelMessage);
                    }

                    if (favoriteId != -1)
                    {
                        //Send favorite selected message against companion
                        _ = modelMapper.BuildPartialFavoriteMessageForKey(ModelKey.FavoriteIsSelected, favoriteId, modelMessage);
                    }

                    // Example: previous favorite 7, now none. The message deselects 7, selects
                    // nothing and stores -1; the block below then also adds an entry for id 0.
                    CurrentlySelectedFavoriteId = favoriteId;
                }

                //If there is no favorite now, make sure we signal deselect to relevant Faves entries (maybe envs)
                if (favoriteId == -1)
                {
                    // Added on every pass without a favorite, even when -1 was already stored.
                    _ = modelMapper.BuildPartialFavoriteMessageForKey(ModelKey.FavoriteIsSelected, 0, modelMessage);
                }

                deviceManager.ConnectionManager.SubmitMessage(modelMessage, MessageType.PartialModel);
            }
        }

        private void OnAvailableProgramsCollectionChanged(object sender, EventArgs e)
        {
            // Removing before adding keeps the handler attached exactly once to whatever
            // collection AvailableProgramDefinitions returns now, whether or not it is the
            // instance subscribed earlier.
            programManager.AvailableProgramDefinitions.CollectionChanged -= OnProgramsCollectionChanged;
            programManager.AvailableProgramDefinitions.CollectionChanged += OnProgramsCollectionChanged;
        }

        private void OnProgramsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any kind of collection change (add, remove, reset) resends the complete model; the
            // event arguments are not read.
            var modelMapper = new ModelMapper(hearingModel.CurrentHearingSystem);
            Message message = modelMapper.BuildCompleteModelMessage();
            deviceManager.ConnectionManager.SubmitMessage(message, MessageType.CompleteModel);
        }

        private void OnHearingInstrumentPropertyChanged(object sender, PropertyChangedEventArgs arguments)
        {
            if (!sendUpdateNotifications)
            {
                return;
            }

            // Yields null if the sender isn't a HearingInstrument; only the BatteryChargingState
            // and Info branches dereference it.
            var hearingInstrument = sender as HearingInstrument;

            // Unlisted property names fall through without sending anything.
            switch (arguments.PropertyName)
            {
                case nameof(IHearingInstrument.State):
                    var modelMapper = new ModelMapper(hearingModel.CurrentHearingSystem);
                    // InError and Connecting travel together in one partial message.
                    var errorMessages = modelMapper.BuildPartialModelMessageForKey(ModelKey.InError);
                    _ = modelMapper.BuildPartialModelMessageForKey(ModelKey.Connecting, errorMessages);
                    deviceManager.ConnectionManager.SubmitMessage(errorMessages, MessageType.PartialModel);

                    // Re-attaches program handlers once at least one instrument is connected,
                    // because attaching resolves programs through the connected instrument.
                    if (hearingSystem.HearingSystemFullyConnected() || hearingSystem.AnyConnectedHearingInstruments())
                    {
                        AttachToCurrentProgram();
                    }

                    break;
                // The muted flag is sent alongside the attenuation value.
                case nameof(IHearingInstrument.MicrophoneVolume):
                    var modelMapper2 = new ModelMapper(hearingModel.CurrentHearingSystem);
                    var microphoneAttenuation = modelMapper2.BuildPartialModelMessageForKey(ModelKey.MicrophoneAttenuation);
                    _ = modelMapper2.BuildPartialModelMessageForKey(ModelKey.MicrophoneAttenuationMuted, microphoneAttenuation);
                    deviceManager.ConnectionManager.SubmitMessage(microphoneAttenuation, MessageType.PartialModel);
                    break;
                case nameof(IHearingInstrument.DeviceVolume):
                    var modelMapper3 = new ModelMapper(hearingModel.CurrentHearingSystem);
                    var deviceVolume = modelMapper3.BuildPartialModelMessageForKey(ModelKey.StreamerAttenuation);
                    _ = modelMapper3.BuildPartialModelMessageForKey(ModelKey.StreamerAttenuationMuted, deviceVolume);
                    deviceManager.ConnectionManager.SubmitMessage(deviceVolume, MessageType.PartialModel);
                    break;
                case nameof(IHearingInstrument.BatteryLevel):
                    // Sends BatteryLow and both sides' levels, whichever instrument changed.
                    var modelMapper4 = new ModelMapper(hearingModel.CurrentHearingSystem);
                    var batteryLowMessage = modelMapper4.BuildPartialModelMessageForKey(ModelKey.BatteryLow);
                    _ = modelMapper4.BuildPartialModelMessageForKey(ModelKey.BatteryLevelLeft, batteryLowMessage);
                    _ = modelMapper4.BuildPartialModelMessageForKey(ModelKey.BatteryLevelRight, batteryLowMessage);
                    deviceManager.ConnectionManager.SubmitMessage(batteryLowMessage, MessageType.PartialModel);
                    break;
                case nameof(IHearingInstrument.BatteryChargingState):
                    var modelMapper5 = new ModelMapper(hearingModel.CurrentHearingSystem);
                    Message chargerState;

                    // Only the side that raised the event is sent; any side other than Left maps
                    // to the right-hand key.
                    if (hearingInstrument.Side == HearingInstrumentSide.Left)
                    {
                        chargerState = modelMapper5.BuildPartialModelMessageForKey(ModelKey.BatteryChargerStateLeft);
                    }
                    else
                    {
                        chargerState = modelMapper5.BuildPartialModelMessageForKey(ModelKey.BatteryChargerStateRight);
                    }
                    deviceManager.ConnectionManager.SubmitMessage(chargerState, MessageType.PartialModel);
                    break;
                case nameof(IHearingInstrument.GainInfo):
                    var modelMapper6 = new ModelMapper(hearingModel.CurrentHearingSystem);
                    // Bass and Treble are sent together, whichever one changed.
                    var gainInfo = modelMapper6.BuildPartialModelMessageForKey(ModelKey.Bass);
                    _ = modelMapper6.BuildPartialModelMessageForKey(ModelKey.Treble, gainInfo);
                    deviceManager.ConnectionManager.SubmitMessage(gainInfo, MessageType.PartialModel);
                    break;
                case nameof(IHearingInstrument.Info):
                    var modelMapper7 = new ModelMapper(hearingModel.CurrentHearingSystem);
                    Message hearingInstrumentInfo;
                    // As with charging state, any side other than Left takes the right-hand key.
                    if (hearingInstrument.Side == HearingInstrumentSide.Left)
                    {
                        hearingInstrumentInfo = modelMapper7.BuildPartialModelMessageForKey(ModelKey.ProductInfoPlatformLeft);
                    }
                    else
                    {
                        hearingInstrumentInfo = modelMapper7.BuildPartialModelMessageForKey(ModelKey.ProductInfoPlatformRight);
                    }

                    deviceManager.ConnectionManager.SubmitMessage(hearingInstrumentInfo, MessageType.PartialModel);
                    break;
                case nameof(IHearingInstrument.MixInState):
                    var modelMapper8 = new ModelMapper(hearingModel.CurrentHearingSystem);
                    // Both mix-in indices, call state, visibility and the program list go out in
                    // one message.
                    Message phoneMessage = modelMapper8.BuildPartialModelMessageForKey(ModelKey.MixInStateIndex0);
                    _ = modelMapper8.BuildPartialModelMessageForKey(ModelKey.MixInStateIndex1, phoneMessage);
                    _ = modelMapper8.BuildPartialModelMessageForKey(ModelKey.InCall, phoneMessage);
                    _ = modelMapper8.BuildPartialModelMessageForKey(ModelKey.DeviceIsVisible, phoneMessage);
                    _ = modelMapper8.BuildPartialModelMessageForKey(ModelKey.Programs, phoneMessage);

                    // Check if programs are enabled/disabled by the mix-in state
                    AttachToCurrentProgram();
                    deviceManager.ConnectionManager.SubmitMessage(phoneMessage, MessageType.PartialModel);
                    break;
                case nameof(IHearingInstrument.IsStreamingAudio):
                    // Only the visibility key is resent when streaming starts or stops.
                    var modelMapper9 = new ModelMapper(hearingModel.CurrentHearingSystem);
                    Message deviceIsVisibleMessage = modelMapper9.BuildPartialModelMessageForKey(ModelKey.DeviceIsVisible);
                    deviceManager.ConnectionManager.SubmitMessage(deviceIsVisibleMessage, MessageType.PartialModel);
                    break;
            }
        }

        #endregion Methods
    }
}
