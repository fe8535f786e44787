/*
 * Keeps an AI assistant manager informed of hearing-system program and mute state, and turns the
 * assistant's change-program and mute requests into queued commands. It watches the program
 * manager for program selection and program list changes, and the hearing model for per-instrument
 * microphone mute changes. Each kind of update goes through its own DelayedAction with a
 * configurable delay. Program and volume features apply only when the manager also implements
 * IAIAssistantManagerPrograms or IAIAssistantManagerVolume. _isMuted and _programIdentifier hold
 * the last reported state and are reset whenever a hearing system is registered.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using CyveZo.App.Common;
using CyveZo.App.Model;
using CyveZo.App.Model.Helpers;

namespace Gandalf.Managers.AIAssistantManager
{
    public class AIAssistantController : IAIAssistantController
    {
        private readonly IAIAssistantManager _aiAssistantManager;
        private readonly IHearingModel _hearingModel;
        private readonly IProgramManager _programManager;
        private readonly IAIAssistantCommandManager _aiAssistantCommandManager;
        /// <summary>
        /// A separate DelayedAction for each update kind, so each kind is scheduled independently
        /// of the others.
        /// </summary>
        private readonly DelayedAction _delayedActionProgramChanged = new DelayedAction();
        private readonly DelayedAction _delayedActionProgramsUpdated = new DelayedAction();
        private readonly DelayedAction _delayedActionMuteToggled = new DelayedAction();
        /// <summary>
        /// Last reported mute state; it becomes true only when every connected instrument is muted.
        /// </summary>
        private bool _isMuted;
        private ulong _programIdentifier;
        /// <summary>
        /// ulong.MaxValue means no program has been seen since the hearing system was registered.
        /// </summary>
        private readonly ulong _programIdentifierUnassigned = ulong.MaxValue;
        /// <summary>
        /// The delays are internal and settable, so they can be changed, for example to zero,
        /// without touching the logic.
        /// </summary>
        internal TimeSpan DeferredProgramChanged { get; set; } = TimeSpan.FromSeconds(5.0);
        internal TimeSpan DeferredProgramsUpdated { get; set; } = TimeSpan.FromSeconds(5.0);
        internal TimeSpan DeferredMuteToggled { get; set; } = TimeSpan.FromSeconds(2.0);
        
        public AIAssistantController(IAIAssistantManager aiAssistantManager, IHearingModel hearingModel, IProgramManager programManager, IAIAssistantCommandManager aiAssistantCommandManager)
        {
            _aiAssistantManager = aiAssistantManager ?? throw new ArgumentNullException("aiAssistantManager");
            _hearingModel = hearingModel ?? throw new ArgumentNullException("hearingModel");
            _programManager = programManager ?? throw new ArgumentNullException("programManager");
            _aiAssistantCommandManager = aiAssistantCommandManager ?? throw new ArgumentNullException("aiAssistantCommandManager");

            // A change in authorization resends the full program list immediately.
            _aiAssistantManager.AuthorizationChanged += AssistantManager_AuthorizationChanged;
            // Optional capabilities: the command handlers are attached only when the manager
            // implements the matching interface.
            if (_aiAssistantManager is IAIAssistantManagerPrograms aiAssistantManagerPrograms)
            {
                aiAssistantManagerPrograms.ChangeProgram += AssistantManager_ChangeProgram;
            }
            if (_aiAssistantManager is IAIAssistantManagerVolume aiAssistantManagerVolume)
            {
                aiAssistantManagerVolume.Muted += AssistantManagerVolume_Muted;
            }
            hearingModel.HearingSystemChanged += HearingModel_HearingSystemChanged;
            // Registering the current system here sets the mute baseline and subscribes its
            // instruments; the same path runs on every HearingSystemChanged.
            RegisterHearingsystem(hearingModel.CurrentHearingSystem);

            _programManager.ProgramSelectionChanged += ProgramManager_ProgramSelectionChanged;
            _programManager.AvailableProgramCollectionChanged += ProgramManager_AvailableProgramCollectionChanged;
            // Subscribes to the current collection instance; when the program manager reports a
            // new collection, ProgramManager_AvailableProgramCollectionChanged hooks that one as
            // well.
            _programManager.AvailableProgramDefinitions.CollectionChanged += ProgramManager_AvailableProgramDefinitions_CollectionChanged;
        }

        void AssistantManager_AuthorizationChanged(object sender, EventArgs e)
        {
            RegisterProgramsUpdated(_programManager.AvailableProgramDefinitions, true);
        }

        private void AssistantManager_ChangeProgram(object sender, ChangeProgramEventArgs e)
        {
            _aiAssistantCommandManager.AddCommandChangeProgram(e.ProgramIndex, e.ProgramName, e.FavoriteId);
        }

        private void AssistantManagerVolume_Muted(object sender, MutedEventArgs e)
        {
            _aiAssistantCommandManager.AddCommandMute(e.Muted);
        }

        private void HearingModel_HearingSystemChanged(object sender, HearingSystemChangedEventArgs e)
        {
            UnregisterHearingsystem(e.OldSystem);
            RegisterHearingsystem(e.NewSystem);
        }

        private void HearingInstrument_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IHearingInstrument.MicrophoneVolume))
            {
                IHearingInstrument hi = sender as IHearingInstrument;
                if (hi != null)
                {
                    // A mute is reported only on the transition: this instrument became muted
                    // while the stored state is unmuted, and every connected instrument is now
                    // muted. For example, left muted while right is still unmuted does nothing;
                    // once right is muted too, _isMuted is set and a mute is scheduled.
                    if (hi.MicrophoneVolume.Muted && !_isMuted)
                    {
                        if (IsHearingSystemMuted(_hearingModel.CurrentHearingSystem))
                        {
                            _isMuted = true;
                            RegisterHearingSystemMuted(_hearingModel.CurrentHearingSystem, false);
                        }
                    }
                    else if (!hi.MicrophoneVolume.Muted && _isMuted)
                    {
                        // Unmute works the same way: it is reported once every connected
                        // instrument is unmuted.
                        if (IsHearingSystemUnmuted(_hearingModel.CurrentHearingSystem))
                        {
                            _isMuted = false;
                            RegisterHearingSystemUnmuted(_hearingModel.CurrentHearingSystem, false);
                        }
                    }
                }
            }
        }

        private void ProgramManager_ProgramSelectionChanged(object sender, EventArgs e)
        {
            if (_programManager.IsHiInTwoDifferentPrograms())
            {
                // Prevent ChangeProgram when either programIndex or favoriteId differs between sides
                return;
            }
            if(_hearingModel.CurrentHearingSystem.AnyConnectingHearingInstruments())
            {
                // prevent active control changes when any hearing instruments are connecting and hence unable to process new changes
                return;
            }
            // For a StereoRight configuration the right side's program information is used,
            // otherwise the left side's.
            var programInformation = GetAvailableProgramInformation();

            ulong programIdentifier = GetProgramIdentifier(programInformation);
            // The first selection after registration only records the baseline and is not
            // reported; later selections are reported only when the identifier differs.
            if (_programIdentifier == _programIdentifierUnassigned)
            {
                _programIdentifier = programIdentifier;
            }
            else if (_programIdentifier != programIdentifier)
            {
                _programIdentifier = programIdentifier;
                RegisterProgramChanged(programInformation);
            }
        }

        private void ProgramManager_AvailableProgramCollectionChanged(object sender, EventArgs e)
        {
            // The collection instance may have been replaced, so its CollectionChanged is hooked
            // before the whole list is sent after the default delay.
            _programManager.AvailableProgramDefinitions.CollectionChanged += ProgramManager_AvailableProgramDefinitions_CollectionChanged;
            RegisterProgramsUpdated(_programManager.AvailableProgramDefinitions, false);
        }

        private void ProgramManager_AvailableProgramDefinitions_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            bool immediately = false;
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
            {
                // Sent at once only when every added or removed item has a Favorite; a null item,
                // an item without a favorite, or any other action such as Reset uses the deferred
                // delay.
                immediately = e.NewItems.Cast<ProgramInformation>().All(pi => pi?.Favorite != null);
            }
            else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                immediately = e.OldItems.Cast<ProgramInformation>().All(pi => pi?.Favorite != null);
            }
            RegisterProgramsUpdated(_programManager.AvailableProgramDefinitions, immediately);
        }

        private bool RegisterProgramChanged(ProgramInformation programInformation)
        {
            if (_aiAssistantManager is IAIAssistantManagerPrograms assistantManager)
            {
                // The program information captured here is what gets sent when the delayed action
                // runs.
                _delayedActionProgramChanged.ExecuteDeferred(DeferredProgramChanged, async () =>
                {
                    await assistantManager.RegisterProgramChanged(programInformation);
                });
                return true;
            }
            return false;
        }

        private bool RegisterProgramsUpdated(IList<ProgramInformation> programInformations, bool immediately)
        {
            if (_aiAssistantManager is IAIAssistantManagerPrograms assistantManager)
            {
                // Zero delay when immediate, otherwise DeferredProgramsUpdated, which is 5 seconds
                // by default.
                TimeSpan timeSpan = immediately ? TimeSpan.Zero : DeferredProgramsUpdated;
                _delayedActionProgramsUpdated.ExecuteDeferred(timeSpan, async () =>
                {
                    await assistantManager.RegisterProgramsUpdated(programInformations);
                });
                return true;
            }
            return false;
        }

        private bool RegisterHearingSystemMuted(IHearingSystem hearingSystem, bool immediately)
        {
            if (_aiAssistantManager is IAIAssistantManagerVolume assistantManager)
            {
                TimeSpan timeSpan = immediately ? TimeSpan.Zero : DeferredMuteToggled;
                // Mute and unmute share one DelayedAction, and _isMuted is checked again when the
                // action runs, so a mute that was undone within the delay is not sent.
                _delayedActionMuteToggled.ExecuteDelayed(timeSpan, async () =>
                {
                    if (_isMuted)
                    {
                        await assistantManager.RegisterHearingSystemMuted(hearingSystem);
                    }
                });
                return true;
            }
            return false;
        }

        private bool RegisterHearingSystemUnmuted(IHearingSystem hearingSystem, bool immediately)
        {
            if (_aiAssistantManager is IAIAssistantManagerVolume assistantManager)
            {
                TimeSpan timeSpan = immediately ? TimeSpan.Zero : DeferredMuteToggled;
                // Same recheck as for mute: nothing is sent if the system is muted again by the
                // time the action runs.
                _delayedActionMuteToggled.ExecuteDelayed(timeSpan, async () =>
                {
                    if (!_isMuted)
                    {
                        await assistantManager.RegisterHearingSystemUnmuted(hearingSystem);
                    }
                });
                return true;
            }
            return false;
        }

        private void RegisterHearingsystem(IHearingSystem hearingSystem)
        {
            // On registration the program list is sent immediately, but only when it is not empty.
            if( _programManager.AvailableProgramDefinitions.Any())
            {
                RegisterProgramsUpdated(_programManager.AvailableProgramDefinitions, true);
            }
            foreach (IHearingInstrument hi in hearingSystem.Instruments)
            {
                hi.PropertyChanged += HearingInstrument_PropertyChanged;
            }
            // Mute baseline for the new system; a system with no connected instruments counts as
            // not muted.
            _isMuted = IsHearingSystemMuted(hearingSystem);

            // Reset so that the first selection on the new system is not reported as a change.
            _programIdentifier = _programIdentifierUnassigned;
        }

        private void UnregisterHearingsystem(IHearingSystem hearingSystem)
        {
            // Only the instrument handlers are removed; the program-manager subscriptions stay in
            // place.
            foreach (IHearingInstrument hi in hearingSystem.Instruments)
            {
                hi.PropertyChanged -= HearingInstrument_PropertyChanged;
            }
        }

        private bool IsHearingSystemMuted(IHearingSystem hearingSystem)
        {
            var connectedHearingInstruments = hearingSystem.GetConnectedHearingInstruments();
            // With no connected instruments, both this method and IsHearingSystemUnmuted return
            // false, so neither transition is reported.
            if (!connectedHearingInstruments.Any())
            {
                return false;
            }
            return connectedHearingInstruments.All(hi => hi.MicrophoneVolume.Muted);
        }

        private bool IsHearingSystemUnmuted(IHearingSystem hearingSystem)
        {
            var connectedHearingInstruments = hearingSystem.GetConnectedHearingInstruments();
            if (!connectedHearingInstruments.Any())
            {
                return false;
            }
            return connectedHearingInstruments.All(hi => !hi.MicrophoneVolume.Muted);
        }

        private ProgramInformation GetAvailableProgramInformation()
        {
            if (_hearingModel.CurrentHearingSystem.Configuration == HearingSystemConfiguration.StereoRight)
            {
                return _programManager.AvailableProgramInformationRight;
            }
            return _programManager.AvailableProgramInformationLeft;
        }

        private ulong GetProgramIdentifier(ProgramInformation programInformation)
        {
            ulong programIdentifier = programInformation.Index;
            ulong favoriteIdentifier = 0;
            if (programInformation.Favorite != null)
            {
                // Favorite ids are offset by one so that 0 means no favorite; for example,
                // favorite id 0 gives 1.
                favoriteIdentifier = (ulong)programInformation.Favorite.Id + 1;
            }
            // Index goes in the upper bits and the favorite in the low 16; for example, index 3
            // with favorite id 4 gives (3 << 16) | 5 = 196613.
            return ((programIdentifier << 16) | (favoriteIdentifier));
        }
    }
}
