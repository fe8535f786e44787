/*
 * Tracks whether the entry flow is running, finished or still due. It combines an in-memory
 * running flag, a completion flag persisted in user settings, demo mode and pairing state from the
 * hearing model. EnterEntryFlow and ExitEntryFlow change the running flag and raise events.
 * Setting IsEntryFlowCompleted to true also clears the running flag.
 */
using System;
using Persistence;
using CyveZo.App.Model;

namespace Gandalf.EntryFlow
{
    public class EntryFlowManager : IEntryFlowManager
    {
        private readonly IPersistenceManager _persistenceManager;
        private readonly IHearingModel _hearingModel;

        public event EventHandler DidEnterEntryFlow;
        public event EventHandler DidExitEntryFlow;
        public event EventHandler DidRestartEntryFlow;

        public EntryFlowManager(IPersistenceManager persistenceManager, IHearingModel hearingModel)
        {
            _persistenceManager = persistenceManager;
            _hearingModel = hearingModel;
        }

        /// <inheritdoc/>
        public bool IsEntryFlowPending
        {
            get
            {
                // Checks run in priority order: running gives false, then demo mode gives false,
                // then not completed gives true, and otherwise the result is true only when no
                // instruments are paired. For example, if the flow is completed, demo mode is off
                // and the configuration is Undefined, the result is true.
                if (IsInEntryFlow)
                {
                    return false;
                }

                if (IsInDemoMode)
                {
                    return false;
                }

                if (!IsEntryFlowCompleted)
                {
                    return true;
                }

                return !HasPairedInstruments;
            }
        }

        /// <inheritdoc/>
        public bool IsInEntryFlow { get; private set; }

        public bool IsEntryFlowCompleted
        {
            // Read from persistence on every access, with no caching.
            get => _persistenceManager.GetUserSettingAsBool("settings.entry.flow.completed");
            set
            {
                // Only true clears the running flag; setting false leaves it untouched.
                if (value)
                {
                    IsInEntryFlow = false;
                }
                _persistenceManager.SetUserSetting("settings.entry.flow.completed", value);
            }
        }

        private bool IsInDemoMode => _hearingModel.DemoMode;

        /// <summary>
        /// Instruments count as paired whenever the live configuration is anything other than
        /// Undefined.
        /// </summary>
        private bool HasPairedInstruments => _hearingModel.LiveHearingSystem.Configuration != HearingSystemConfiguration.Undefined;

        /// <summary>
        /// Only stored here; nothing in this class reads it.
        /// </summary>
        public bool PreventUpwardNavigation { get; set; }

        /// <summary>
        /// The welcome module is passed once the user has started the entry flow from the welcome
        /// screen (or completed it); the pairing module once instruments are paired.
        /// </summary>
        public bool HasPassedModulePointer(Type module)
        {
            // Matches by simple type name only; a null module yields null and falls to false.
            switch (module?.Name)
            {
                case nameof(Gandalf.PairingFlow.PairingFlowManager):
                    return HasPairedInstruments;
                case nameof(Gandalf.ViewModels.Welcome.CyvezoWelcomeViewModel):
                    return IsInEntryFlow || IsEntryFlowCompleted;
                default:
                    return false;
            }
        }

        public void EnterEntryFlow()
        {
            // A repeated entry raises DidRestartEntryFlow and leaves the persisted completion flag
            // as it is.
            if (IsInEntryFlow)
            {
                DidRestartEntryFlow?.Invoke(this, EventArgs.Empty);
                return;
            }

            IsInEntryFlow = true;
            // Resets persisted completion, so if the flow is exited before it completes,
            // IsEntryFlowPending becomes true again.
            IsEntryFlowCompleted = false;

            DidEnterEntryFlow?.Invoke(this, EventArgs.Empty);
        }

        public void ExitEntryFlow()
        {
            // Does not touch persisted completion, and raises the event even when the flow was not
            // running.
            IsInEntryFlow = false;
            DidExitEntryFlow?.Invoke(this, EventArgs.Empty);
        }
    }
}
