/*
 * Queues actions the AI assistant asks of the hearing aids, a program change or a microphone mute,
 * and runs each once the hearing system allows it. AIAssistantCommandManager keeps at most one
 * pending command per concrete command type, and retries every queued command when one is added,
 * when an instrument property changes or when the program selection changes. Each command's
 * Execute asks CanExecuteCommand for Now, Later or Ignore. Now runs DoExecuteCommand, Later
 * schedules a run for when the remaining timeout ends, and Ignore drops the command.
 * AIAssistantCommandEx also holds Now back during a program change or audio streaming.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;
using CyveZo.App.Model.Helpers;
using Gandalf.Managers.VolumeManager;

namespace Gandalf.Managers.AIAssistantManager
{
    public class ChangeProgramEventArgs : EventArgs
    {
        public ChangeProgramEventArgs(ushort programIndex, string programName, int? favoriteId)
        {
            ProgramIndex = programIndex;
            ProgramName = programName;
            FavoriteId = favoriteId;
        }

        public ushort ProgramIndex { get; }

        public string ProgramName { get; }

        public int? FavoriteId { get; }

    }

    public class MutedEventArgs : EventArgs
    {
        public MutedEventArgs(bool muted)
        {
            Muted = muted;
        }

        public bool Muted { get; }
    }

    public abstract class AIAssistantCommand : IAIAssistantCommand
    {
        #region Members

        /// <summary>
        /// Set when the command is created, so _elapsed and IsStale count from when the command was
        /// queued, not from its first Execute.
        /// </summary>
        private readonly DateTime _timeStamp = DateTime.Now;
        private bool _isExecuting;
        protected TimeSpan _elapsed => DateTime.Now - _timeStamp;

        /// <summary>
        /// Set to null once the command has run or been ignored, so the null-conditional calls
        /// below then do nothing.
        /// </summary>
        private DelayedAction _delayedAction = new DelayedAction();

        protected IHearingModel _hearingModel;

        /// <summary>
        /// Each distinct reason extends Timeout only once, so repeated state changes for the same
        /// reason don't keep pushing the deadline back.
        /// </summary>
        protected List<string> _timeoutExtendReasons = new List<string>();

        private static readonly ILogger _logger = LogProvider.LogManager.GetLogger<AIAssistantCommand>();

        #endregion Members

        #region Constructor

        protected AIAssistantCommand(IHearingModel hearingModel, TimeSpan timeout)
        {
            _hearingModel = hearingModel ?? throw new ArgumentNullException(nameof(hearingModel));
            Timeout = timeout;
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Starts at the constructor value and grows through ExtendTimeout; for example, a 5 s
        /// command that sees instruments connecting and then only paired ones reaches 15 s.
        /// </summary>
        public TimeSpan Timeout { get; protected set; }

        public bool IsStale => _elapsed > Timeout;

        public bool IsExecuted { get; private set; }

        #endregion Properties

        #region Public methods

        /// <summary>
        /// Returns true when the command can leave the queue (done, running, run now or ignored);
        /// false for Later or a run now that did not succeed, which keeps it queued for the next state change.
        /// </summary>
        public bool Execute()
        {
            // A nested call made while DoExecuteCommand runs, or any call after success, returns
            // true so the manager removes the command.
            if (IsExecuted || _isExecuting)
            {
                return true;
            }

            var result = CanExecuteCommand();
            _logger.Trace($"%%%%%%%%%% Execute {result} %%%%%%%%%%");

            switch (result)
            {
                case CanExecuteResult.Ignore:
                    // Ignore cancels any scheduled run and drops the timer; the true result below
                    // takes the command out of the queue.
                    _delayedAction?.Cancel();
                    _delayedAction = null;
                    break;

                case CanExecuteResult.Later:
                    // With Timeout 10 s and 3 s elapsed, the run is scheduled 7 s ahead. A stale
                    // command schedules nothing but still returns false, so it stays queued until
                    // a later event.
                    if (!IsStale)
                    {
                        _logger.Trace($"%%%%%%%%%% ExecuteDeferred {Timeout - _elapsed} %%%%%%%%%%");
                        // The scheduled run calls ExecuteCommand directly and does not check
                        // CanExecuteCommand again.
                        _delayedAction?.ExecuteDeferred((Timeout - _elapsed), () => ExecuteCommand());
                    }
                    break;

                case CanExecuteResult.Now:
                    ExecuteCommand();
                    // If DoExecuteCommand reports failure, false keeps the command queued for the
                    // next state change.
                    return IsExecuted;
            }

            // Only Later keeps the command queued; Ignore returns true.
            return (CanExecuteResult.Later != result);
        }

        #endregion Public methods

        #region Protected methods

        /// <summary>
        /// Runs the command at most once; the guard makes calls after success, or during a run,
        /// return at once.
        /// </summary>
        protected void ExecuteCommand()
        {
            if (IsExecuted || _isExecuting)
            {
                return;
            }

            try
            {
                _isExecuting = true;

                // Only a true result marks the command done and cancels its timer. A false result
                // leaves any scheduled run in place, so it can still try again later.
                if (DoExecuteCommand())
                {
                    IsExecuted = true;

                    _delayedAction?.Cancel();
                    _delayedAction = null;
                }
            }
            finally 
            {
                // Cleared in finally so that, if DoExecuteCommand throws, the exception reaches
                // the caller and later calls can still run the command.
                _isExecuting = false;
            }
        }

        /// <summary>
        /// The checks are made in order. Charging instruments mean Ignore. A fully connected system
        /// means Now. Connecting instruments mean Later with a longer timeout. Connected plus
        /// paired instruments mean Now. Paired-only instruments mean Later with a longer timeout.
        /// With nothing paired, the result is Ignore.
        /// </summary>
        protected virtual CanExecuteResult CanExecuteCommand()
        {
            IHearingSystem hearingSystem = _hearingModel.CurrentHearingSystem;

            if (hearingSystem.IsHIsCharging())
            {
                _logger.Trace("%%%%%%%%%% CanExecuteCommand IsHIsCharging %%%%%%%%%%");
                return CanExecuteResult.Ignore;
            }

            if (hearingSystem.HearingSystemFullyConnected())
            {
                _logger.Trace("%%%%%%%%%% CanExecuteCommand HearingSystemFullyConnected %%%%%%%%%%");
                return CanExecuteResult.Now;
            }

            if (hearingSystem.AnyConnectingHearingInstruments())
            {
                // The reason holds the UUIDs of the connected instruments, so a different
                // connected set counts as a new reason and adds another 5 s.
                var uuids = hearingSystem.GetConnectedHearingInstruments().Select(hi => hi.UUID);
                var reason = $"connecting ({string.Join(";", uuids)})";
                ExtendTimeout(TimeSpan.FromSeconds(5), reason);
                _logger.Trace("%%%%%%%%%% CanExecuteCommand AnyConnectingHearingInstruments %%%%%%%%%%");
                return CanExecuteResult.Later;
            }

            if (hearingSystem.AnyConnectedHearingInstruments() && hearingSystem.AnyPairedHearingInstruments())
            {
                _logger.Trace("%%%%%%%%%% CanExecuteCommand AnyConnectedHearingInstruments && AnyPairedHearingInstruments %%%%%%%%%%");
                return CanExecuteResult.Now;
            }

            if (hearingSystem.AnyPairedHearingInstruments())
            {
                _logger.Trace("%%%%%%%%%% AnyPairedHearingInstruments FALSE %%%%%%%%%%");
                ExtendTimeout(TimeSpan.FromSeconds(5), "waiting");
                return CanExecuteResult.Later;
            }

            return CanExecuteResult.Ignore;
        }

        /// <summary>
        /// Adds extended to Timeout the first time a reason is seen; the same reason later changes
        /// nothing.
        /// </summary>
        protected virtual void ExtendTimeout(TimeSpan extended, string reason)
        {
            if (!_timeoutExtendReasons.Contains(reason))
            {
                _logger.Trace($"%%%%%%%%%% ExtendTimeout {Timeout}, {reason} %%%%%%%%%%");
                _timeoutExtendReasons.Add(reason);
                Timeout += extended;
            }
        }

        /// <summary>
        /// This check and the two below are true when any connected instrument has the property,
        /// and false when none is connected.
        /// </summary>
        protected bool OngoingProgramChange()
        {
            return _hearingModel.CurrentHearingSystem.GetConnectedHearingInstruments().Any(hi => hi.OngoingProgramChange);
        }

        protected bool IsInAutoProgram()
        {
            return _hearingModel.CurrentHearingSystem.GetConnectedHearingInstruments().Any(hi => hi.SelectedProgram.IsAutoProgram);
        }

        protected bool IsStreamingAudio()
        {
            return _hearingModel.CurrentHearingSystem.GetConnectedHearingInstruments().Any(hi => hi.IsStreamingAudio);
        }

        #endregion Protected methods

        #region Abstract methods

        protected abstract bool DoExecuteCommand();

        #endregion Abstract methods
    }

    public abstract class AIAssistantCommandEx : AIAssistantCommand
    {
        #region Members

        private static ILogger _logger = LogProvider.LogManager.GetLogger<AIAssistantCommandEx>();

        #endregion Members

        #region Constructor

        protected AIAssistantCommandEx(IHearingModel hearingModel, TimeSpan timeout) : base(hearingModel, timeout)
        {
        }

        #endregion Constructor

        #region Overrides

        /// <summary>
        /// Refines only a Now result; Later and Ignore from the base checks are passed through
        /// unchanged.
        /// </summary>
        protected override CanExecuteResult CanExecuteCommand()
        { 
            var result = base.CanExecuteCommand();
            if (result != CanExecuteResult.Now)
            {
                return result;
            }

            if (OngoingProgramChange())
            {
                ExtendTimeout(TimeSpan.FromSeconds(5), "OngoingProgramChange");
                _logger.Trace("%%%%%%%%%% CanExecuteCommand OngoingProgramChange %%%%%%%%%%");
                return CanExecuteResult.Later;
            }

            // Streaming defers without extending the timeout, so time spent waiting on a stream
            // uses up the existing deadline.
            if (IsStreamingAudio())
            {
                _logger.Trace("%%%%%%%%%% CanExecuteCommand IsStreamingAudio %%%%%%%%%%");
                return CanExecuteResult.Later;
            }

            _logger.Trace("%%%%%%%%%% CanExecuteCommand Now %%%%%%%%%%");
            return CanExecuteResult.Now;
        }

        #endregion Overrides
    }

    public class AIAssistantCommandChangeProgram : AIAssistantCommandEx
    {
        #region Members

        private readonly IProgramManager _programManager;

        private readonly ushort _programIndex;

        private readonly string _programName;

        private readonly int? _favoriteId;

        #endregion Members

        #region Constructor

        public AIAssistantCommandChangeProgram(IHearingModel hearingModel, IProgramManager programManager, ushort programIndex, string programName, int? favoriteId) : base(hearingModel, TimeSpan.FromSeconds(5))
        {
            _programManager = programManager ?? throw new ArgumentNullException(nameof(programManager));
            _programIndex = programIndex;
            _programName = programName;
            _favoriteId = favoriteId;
        }

        #endregion Constructor

        #region Overrides

        protected override bool DoExecuteCommand()
        {
            // Both index and favourite id must match; a null favoriteId matches a program whose
            // Favorite is null. If nothing matches, false keeps the command queued.
            var program = _programManager.AvailableProgramDefinitions.FirstOrDefault(pi => (pi.Index == _programIndex) && (pi.Favorite?.Id == _favoriteId));
            if (null == program)
            {
                return false;
            }

            // Selects the program through the program manager's user-activity command.
            _programManager.UserActivityChangeProgramCommand.Execute(program);
            return true;
        }

        #endregion Overrides
    }

    public class AIAssistantCommandMute : AIAssistantCommandEx
    {
        #region Members

        private readonly IVolumeManager _volumeManager;

        private readonly bool _mute;

        private static readonly ILogger _logger = LogProvider.LogManager.GetLogger<AIAssistantCommandMute>();

        #endregion Members

        #region Constructor

        public AIAssistantCommandMute(IHearingModel hearingModel, IVolumeManager volumeManager, bool mute) : base(hearingModel, TimeSpan.FromSeconds(5))
        {
            _volumeManager = volumeManager ?? throw new ArgumentNullException(nameof(volumeManager));
            _mute = mute;
        }

        #endregion Constructor

        #region Overrides

        protected override bool DoExecuteCommand()
        {
            _logger.Trace($"%%%%%%%%%% DoExecuteCommand {_mute} %%%%%%%%%%");
            // Mute and unmute both apply to every side.
            if (_mute)
            {
                _volumeManager.SetMicrophoneMute(VolumeSide.All, true);
            }
            else
            {
                _volumeManager.SetMicrophoneUnmute(VolumeSide.All);
            }

            return true;
        }

        #endregion Overrides
    }

    public class AIAssistantCommandManager : IAIAssistantCommandManager
    {
        #region Members

        /// <summary>
        /// Keyed by the concrete command type, so only the newest request of each kind is kept.
        /// </summary>
        private readonly ConcurrentDictionary<Type, IAIAssistantCommand> _commands;

        private readonly IHearingModel _hearingModel;

        private readonly IProgramManager _programManager;

        private readonly IVolumeManager _volumeManager;

        #endregion Members

        #region Constructor

        public AIAssistantCommandManager(IHearingModel hearingModel, IProgramManager programManager, IVolumeManager volumeManager)
        {
            _commands = new ConcurrentDictionary<Type, IAIAssistantCommand>();
            _hearingModel = hearingModel ?? throw new ArgumentNullException(nameof(hearingModel));
            _programManager = programManager ?? throw new ArgumentNullException(nameof(programManager));
            _volumeManager = volumeManager ?? throw new ArgumentNullException(nameof(volumeManager));

            // The current system is registered at once, so its instruments' property changes
            // trigger retries from the start.
            hearingModel.HearingSystemChanged += HearingModel_HearingSystemChanged;
            RegisterHearingsystem(hearingModel.CurrentHearingSystem);

            _programManager.ProgramSelectionChanged += ProgramManager_ProgramSelectionChanged;
        }

        #endregion Constructor

        #region Public methods

        public void AddCommand(IAIAssistantCommand command)
        {
            // A new command replaces a queued one of the same type; for example, mute then unmute
            // before the aids connect leaves only the unmute. The command is then tried right
            // away.
            _commands.AddOrUpdate(command.GetType(), command, (t, c) => command);
            Execute();
        }

        public IAIAssistantCommand AddCommandChangeProgram(ushort programIndex, string programName, int? favoriteId)
        {
            var command = new AIAssistantCommandChangeProgram(_hearingModel, _programManager, programIndex, programName, favoriteId);
            AddCommand(command);
            return command;
        }

        public IAIAssistantCommand AddCommandMute(bool mute)
        {
            var command = new AIAssistantCommandMute(_hearingModel, _volumeManager, mute);
            AddCommand(command);
            return command;
        }

        #endregion Public methods

        #region Event handling

        private void HearingModel_HearingSystemChanged(object sender, HearingSystemChangedEventArgs e)
        {
            // Moves the property-change subscriptions from the old system's instruments to the new
            // one's, so only the current system triggers retries.
            UnregisterHearingsystem(e.OldSystem);
            RegisterHearingsystem(e.NewSystem);
        }

        private void HearingInstrument_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Execute();
        }

        private void ProgramManager_ProgramSelectionChanged(object sender, EventArgs e)
        {
            Execute();
        }

        #endregion Event handling

        #region Private methods

        private void RegisterHearingsystem(IHearingSystem hearingSystem)
        {
            foreach (var hi in hearingSystem.Instruments)
            {
                hi.PropertyChanged += HearingInstrument_PropertyChanged;
            }
        }

        private void UnregisterHearingsystem(IHearingSystem hearingSystem)
        {
            foreach (var hi in hearingSystem.Instruments)
            {
                hi.PropertyChanged -= HearingInstrument_PropertyChanged;
            }
        }

        /// <summary>
        /// Tries each queued command; those whose Execute returns true are removed. Keys gives a
        /// snapshot, and TryGetValue skips a key that has already been removed.
        /// </summary>
        private void Execute()
        {
            foreach (var key in _commands.Keys)
            {
                if (_commands.TryGetValue(key, out IAIAssistantCommand command))
                {
                    if (command.Execute())
                    {
                        _commands.TryRemove(key, out command);
                    }
                }
            }
        }

        #endregion Private methods
    }
}
