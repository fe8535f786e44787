/*
 * Keeps a receiver status for each ear of the current hearing system, folds the two into one
 * CurrentRieStatus, and raises events when that status or the receiver data change. Side statuses
 * are first set from the system configuration. Attaching then subscribes to each instrument's
 * property changes and to configuration changes, and reads receiver data at once if the system is
 * fully connected. A ReceiverInEar property change is parsed and turned into Ok or NotOk for that
 * side, then combined with the other side. It is reported through RieStatusChanged, only when the
 * combined status differs, and through RieDataChanged. The hearing model's system-changed event
 * moves every subscription to the new system and resets the statuses.
 */
using System;
using System.ComponentModel;
using Gandalf.Classes;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;
using CyveZo.App.Tracking;
using CyveZo.XPlatform.HardwareExtensions;

namespace Gandalf.ReceiverInEar
{
    public class ReceiverInEarManager : IReceiverInEarManager
    {

        private static readonly ILogger logger = LogProvider.LogManager.GetLogger<ReceiverInEarManager>();

        /// <summary>
        /// Combined status for both ears, replaced with a new object on each recompute, so compare
        /// its ErrorState and HiSide rather than the reference.
        /// </summary>
        public RieStatus CurrentRieStatus { get; private set; }

        public event EventHandler<RieStatusChangedEventArgs> RieStatusChanged;
        public event EventHandler<RieDataChangedEventArgs> RieDataChanged;

        /// <summary>
        /// Instruments of the system last attached; IsReceiverInEarSupportedByAnySide reads these,
        /// so they must be set before that check runs.
        /// </summary>
        public IHearingInstrument HiLeft { get; private set; }
        public IHearingInstrument HiRight { get; private set; }

        /// <summary>
        /// Per-side statuses; InitRieStatus replaces these objects, while
        /// SetRieErrorStatusForInstrument only changes ErrorState on the existing ones.
        /// </summary>
        public RieStatus LeftRieStatus { get; private set; }
        public RieStatus RightRieStatus { get; private set; }

        private readonly ITracker _tracker;
        private IHearingModel _hearingModel;
        private IHearingSystem _hearingSystem;

        public ReceiverInEarManager(IHearingModel hearingModel, ITracker tracker)
        {
            _hearingModel = hearingModel ?? throw new ArgumentNullException(nameof(hearingModel));
            _tracker = tracker ?? throw new ArgumentNullException(nameof(tracker));

            // Statuses must exist before attaching, since attaching may read receiver data at
            // once, and both GetSystemRieStatus and SetRieErrorStatusForInstrument dereference
            // them.
            InitRieStatus(_hearingModel.CurrentHearingSystem);

            _hearingModel.CurrentHearingSystemChanged += OnCurrentHearingSystemChanged;
            AttachToHearingSystem(_hearingModel.CurrentHearingSystem);
        }

        ~ReceiverInEarManager()
        {
            _hearingModel.CurrentHearingSystemChanged -= OnCurrentHearingSystemChanged;
        }

        /// <summary>
        /// Sides that are not part of the configuration start as Unsupported; present sides start as Ok
        /// until receiver data says otherwise.
        /// </summary>
        private void InitRieStatus(IHearingSystem hearingSystem)
        {
            // Any configuration value outside these four cases leaves both side statuses as they
            // were.
            switch (hearingSystem.Configuration)
            {
                case HearingSystemConfiguration.Bilateral:
                    LeftRieStatus = new RieStatus(RieErrorSide.Left, RieErrorState.Ok);
                    RightRieStatus = new RieStatus(RieErrorSide.Right, RieErrorState.Ok);
                    break;
                case HearingSystemConfiguration.RightOnly:
                    LeftRieStatus = new RieStatus(RieErrorSide.Left, RieErrorState.Unsupported);
                    RightRieStatus = new RieStatus(RieErrorSide.Right, RieErrorState.Ok);
                    break;
                case HearingSystemConfiguration.LeftOnly:
                    LeftRieStatus = new RieStatus(RieErrorSide.Left, RieErrorState.Ok);
                    RightRieStatus = new RieStatus(RieErrorSide.Right, RieErrorState.Unsupported);
                    break;
                case HearingSystemConfiguration.NoBilateral:
                    LeftRieStatus = new RieStatus(RieErrorSide.Left, RieErrorState.Unsupported);
                    RightRieStatus = new RieStatus(RieErrorSide.Right, RieErrorState.Unsupported);
                    break;
            }
            // Passing null recomputes CurrentRieStatus without raising RieStatusChanged, so a
            // reset is not reported as a status change.
            UpdateSystemRieErrorStatus(null);
        }

        private void OnCurrentHearingSystemChanged(IHearingSystem oldHearingSystem, IHearingSystem newHearingSystem)
        {
            // Unsubscribes from the old instruments first, so their later property changes cannot
            // overwrite the new system's side statuses.
            DetachFromHearingSystem(oldHearingSystem);
            // As in the constructor, each side starts from the new system's configuration before
            // the attach refreshes the sides whose receiver data can be read.
            InitRieStatus(newHearingSystem);
            AttachToHearingSystem(newHearingSystem);

            // Statuses are reset again in demo mode or when neither side supports the receiver
            // check.
            if (DemoModeHelper.IsInDemoMode || !IsReceiverInEarSupportedByAnySide())
            {
                // This second reset also discards any Ok or NotOk written during the attach, and
                // it passes null again, so no event is raised.
                InitRieStatus(newHearingSystem);
            }
        }

        private void DetachFromHearingSystem(IHearingSystem oldHearingSystem)
        {
            oldHearingSystem.Left.PropertyChanged -= OnHiPropertyChanged;
            oldHearingSystem.Right.PropertyChanged -= OnHiPropertyChanged;
            oldHearingSystem.HearingSystemConfigurationChanged -= OnHearingSystemConfigurationChanged;
        }

        private void AttachToHearingSystem(IHearingSystem newHearingSystem)
        {
            _hearingSystem = newHearingSystem;
            HiLeft = _hearingSystem.Left;
            HiRight = _hearingSystem.Right;

            HiLeft.PropertyChanged += OnHiPropertyChanged;
            HiRight.PropertyChanged += OnHiPropertyChanged;
            _hearingSystem.HearingSystemConfigurationChanged += OnHearingSystemConfigurationChanged;

            // If both Hi's are connected, check the RiE.
            if (_hearingSystem.HearingSystemFullyConnected())
            {
                // Each connected instrument goes through the full data path, so RieStatusChanged
                // and RieDataChanged can fire during the attach; if the system is not fully
                // connected, the sides keep their initial states until the next ReceiverInEar
                // change.
                foreach (var hearingInstrument in _hearingSystem.GetConnectedHearingInstruments())
                {
                    OnReceiverInEarDataChanged(hearingInstrument);
                }
            }
        }

        private void OnHearingSystemConfigurationChanged(HearingSystemConfiguration configuration)
        {
            // A configuration change resets both sides from the attached system without rereading
            // receiver data, so a configured side shows Ok until its next ReceiverInEar change.
            InitRieStatus(_hearingSystem);
        }

        private void OnHiPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var hi = sender as HearingInstrument;
            // Only the ReceiverInEar property triggers processing; the name is matched as a
            // literal string and every other property change is ignored.
            if (e.PropertyName == "ReceiverInEar")
            {
                OnReceiverInEarDataChanged(hi);
            }
        }

        private void OnReceiverInEarDataChanged(IHearingInstrument hearingInstrument)
        {
            // Instruments that do not support the check are skipped, which leaves their side
            // status and CurrentRieStatus unchanged and raises no event.
            if (!hearingInstrument.IsReceiverInEarSupported)
            {
                return;
            }

            try {
                var parseResult = ReceiverDataParser.Parse(hearingInstrument.ReceiverInEar);
                var allReceiverData = "Status * : \n" + parseResult.Status
                        + "\n* Only valid if receiver is attached.\n\nCurrent Receiver Data : \n" + parseResult.CurrentReceiverData
                        + "\n\nFitted Receiver Data : \n" + parseResult.FittedReceiverData;
                logger.Trace("ReceiverInEar Data : {0} \n", allReceiverData);

                // The side status must be written before the combined status is recomputed,
                // because the recompute reads both sides; the data event follows any status-change
                // event.
                SetRieErrorStatusForInstrument(parseResult.Status, hearingInstrument);
                UpdateSystemRieErrorStatus(hearingInstrument);
                RaiseRieDataChanged(hearingInstrument);
            }
            catch (NotSupportedException nse)
            {
                // A failure in Parse leaves the side status unchanged and raises no event; each
                // exception type is only logged, at a different level.
                logger.Warn(nse, "NotSupportedException caught in OnReceiverInEarDataChanged");
            }
            catch (CrcVerificationException cvEx)
            {
                logger.Error(cvEx, "CrcVerificationException caught in OnReceiverInEarDataChanged");
            }
            catch(Exception ex)
            {
                logger.Error(ex, "Exception caught in OnReceiverInEarDataChanged");
            }
           }

        public void SetRieErrorStatusForInstrument(ReceiverStatus receiverStatus, IHearingInstrument hearingInstrument)
        {
            // The receiver counts as Ok only if it is attached, its CRC is valid and its ROM
            // version is supported, and its side, power level and receiver type are all unchanged;
            // for example, an attached, valid receiver whose power level changed gives NotOk.
            var isOk = receiverStatus.IsReceiverAttached &&
                                 receiverStatus.IsCRCValid &&
                                 receiverStatus.IsRomVersionSupported &&
                                 !receiverStatus.IsSideChanged &&
                                 !receiverStatus.IsPowerLevelChanged &&
                                 !receiverStatus.IsReceiverTypeChanged;

            // Any side other than Left is written to the right status. This method does not
            // recompute CurrentRieStatus or raise events; within this class,
            // OnReceiverInEarDataChanged calls UpdateSystemRieErrorStatus right after it.
            if (hearingInstrument.Side == HearingInstrumentSide.Left)
            {
                LeftRieStatus.ErrorState = BoolToRieState(isOk);
            }
            else
            {
                RightRieStatus.ErrorState = BoolToRieState(isOk);
            }
        }

        private void UpdateSystemRieErrorStatus(IHearingInstrument hearingInstrument)
        {
            var rieStatus = CurrentRieStatus;

            CurrentRieStatus = GetSystemRieStatus();

            // No event is raised on the first computation, when there is no previous status, or
            // when no instrument is passed, as in InitRieStatus. Example: the previous status is
            // (None, Ok) and left becomes NotOk while right stays Ok; the new status (Left, NotOk)
            // differs in both fields, so RieStatusChanged fires.
            if (rieStatus != null && CurrentRieStatus != null && hearingInstrument != null)
            {
                if (CurrentRieStatus.ErrorState != rieStatus.ErrorState || CurrentRieStatus.HiSide != rieStatus.HiSide)
                {
                    RaiseRieStatusChanged(hearingInstrument);
                }
            }
        }

        /// <summary>
        /// If we have left and right ear Hi's, and they have separate RiE statuses, we need to determine the the current status.
        /// </summary>
        private RieStatus GetSystemRieStatus()
        {
            // Combines the two sides into one status. InitRieStatus marks the absent side
            // Unsupported, so a one-sided configuration reports its present side's fault.
            // Example: NotOk and Unsupported gives (Left, NotOk); NotOk and Ok gives (Left, NotOk).
            var leftErrorState = LeftRieStatus.ErrorState;
            var rightErrorState = RightRieStatus.ErrorState;

            // Not relevant for any side, unsupported receiver and no one connected (or both disconnected), return unknown
            if (leftErrorState == RieErrorState.Unsupported && rightErrorState == RieErrorState.Unsupported)
            {
                return new RieStatus(RieErrorSide.None, RieErrorState.Unknown);
            }

            // Both ok, rie is ok with both Hi's
            if (leftErrorState == RieErrorState.Ok && rightErrorState == RieErrorState.Ok)
            {
                return new RieStatus(RieErrorSide.None, RieErrorState.Ok);
            }

            // Both sides not-ok, rie is not ok, show both
            if (leftErrorState == RieErrorState.NotOk && rightErrorState == RieErrorState.NotOk)
            {
                return new RieStatus(RieErrorSide.Both, RieErrorState.NotOk);
            }

            // only left ear
            if (leftErrorState == RieErrorState.Ok && rightErrorState == RieErrorState.Unsupported)
            {
                // A single healthy side gives Unknown, not Ok, so a one-sided system never reaches
                // a combined Ok status.
                return new RieStatus(RieErrorSide.None, RieErrorState.Unknown);
            }

            // only right ear
            if (leftErrorState == RieErrorState.Unsupported && rightErrorState == RieErrorState.Ok)
            {
                return new RieStatus(RieErrorSide.None, RieErrorState.Unknown);
            }

            // only left ear is not ok
            if (leftErrorState == RieErrorState.NotOk && rightErrorState == RieErrorState.Unsupported)
            {
                return new RieStatus(RieErrorSide.Left, RieErrorState.NotOk);
            }

            // only right ear is not ok
            if (leftErrorState == RieErrorState.Unsupported && rightErrorState == RieErrorState.NotOk)
            {
                return new RieStatus(RieErrorSide.Right, RieErrorState.NotOk);
            }

            // The left ear hi is not ok, and we have a rightOnly hi
            if (leftErrorState == RieErrorState.NotOk && rightErrorState == RieErrorState.Ok)
            {
                return new RieStatus(RieErrorSide.Left, RieErrorState.NotOk);
            }

            // The right ear hi is not ok, and we have a leftOnly hi
            if (leftErrorState == RieErrorState.Ok && rightErrorState == RieErrorState.NotOk)
            {
                return new RieStatus(RieErrorSide.Right, RieErrorState.NotOk);
            }

            // Reached when either side holds a state other than Ok, NotOk or Unsupported, such as
            // Unknown.
            return new RieStatus(RieErrorSide.None, RieErrorState.Unknown);
        }

        private void RaiseRieStatusChanged(IHearingInstrument hearingInstrument)
        {
            logger.Debug("RieStatusChanged, ErrorState = {0}, HiSide = {1}", CurrentRieStatus.ErrorState.ToString(), CurrentRieStatus.HiSide.ToString());
            // The event args carry only the triggering instrument; handlers read CurrentRieStatus
            // for the combined state, which is already updated at this point.
            RieStatusChanged?.Invoke(this, new RieStatusChangedEventArgs(hearingInstrument));
        }

        private void RaiseRieDataChanged(IHearingInstrument hearingInstrument)
        {
            RieDataChanged?.Invoke(this, new RieDataChangedEventArgs(hearingInstrument));
        }

        private RieErrorSide HISideToRieSide(HearingInstrumentSide instrumentSide)
        {
            switch (instrumentSide)
            {
                case HearingInstrumentSide.Left: return RieErrorSide.Left;
                case HearingInstrumentSide.Right: return RieErrorSide.Right;
            }

            return RieErrorSide.None;
        }

        public RieErrorState BoolToRieState(bool isOK)
        {
            if (!isOK)
            {
                return RieErrorState.NotOk;
            }
            return RieErrorState.Ok;
        }
        
        private bool IsReceiverInEarSupportedByAnySide()
        {
            // Reads HiLeft and HiRight, so the result follows whichever system was attached last.
            return HiLeft.IsReceiverInEarSupported || HiRight.IsReceiverInEarSupported;
        }
    }
}
