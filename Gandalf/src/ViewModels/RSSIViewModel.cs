/*
 * Presents live signal-strength (RSSI) readings for the left and right hearing instruments of the
 * current hearing system as bindable values, tint colours and labels. The constructor wires the
 * view model to the hearing model and the current system; instrument events then push percentage
 * readings into the level properties and state changes into the tint colours. When the model is in
 * demo mode, a timer produces random readings instead. Subscriptions are removed in ViewDestroy
 * and again in Dispose, which also stops the demo timer.
 */
using System;
using System.ComponentModel;
using MvvmCross.ViewModels;
using CyveZo.App.Model;
using CyveZo.App.Common;
using CyveZo.App.Common.Extensions;
using Gandalf.Classes;
using Gandalf.ViewModels.Common;
using Tracking.Gandalf;

namespace Gandalf.ViewModels
{
    public class RSSIViewModel : MvxViewModel, IDisposable
    {
        #region Init

        private IHearingModel _HearingModel;
        internal IHearingSystem _HearingSystem;
        public const double DemoTimerValue = 1.0;
        public IHearingInstrument HiLeft;
        public IHearingInstrument HiRight;

        public LabelViewModel Header
        {
            get => _Header;

            private set
            {
                if (value != _Header)
                {
                    _Header = value;
                    RaisePropertyChanged(() => Header);
                }
            }
        }
        private LabelViewModel _Header;

        public LabelViewModel SubHeader
        {
            get => _SubHeader;

            private set
            {
                if (value != _SubHeader)
                {
                    _SubHeader = value;
                    RaisePropertyChanged(() => SubHeader);
                }
            }
        }
        private LabelViewModel _SubHeader;

        public LabelViewModel LeftRSSILabel
        {
            get => _LeftRSSILabel;

            private set
            {
                if (value != _LeftRSSILabel)
                {
                    _LeftRSSILabel = value;
                    RaisePropertyChanged(() => LeftRSSILabel);
                }
            }
        }
        private LabelViewModel _LeftRSSILabel;

        public LabelViewModel RightRSSILabel
        {
            get => _RightRSSILabel;

            private set
            {
                if (value != _RightRSSILabel)
                {
                    _RightRSSILabel = value;
                    RaisePropertyChanged(() => RightRSSILabel);
                }
            }
        }
        private LabelViewModel _RightRSSILabel;

        private LabelViewModel SuccessLabelModel { get; set; }
        private LabelViewModel FailureLabelModel { get; set; }

        public double LeftRSSILevelValue
        {
            get => _LeftRSSILevelValue;

            set
            {
                // The setter takes a percentage, but the getter returns a fraction: setting 75
                // stores 0.75. Reading the value and setting it back would scale it a second time.
                // The epsilon test means only a real change raises PropertyChanged.
                var newValue = value / 100.0;
                if (Math.Abs(newValue - _LeftRSSILevelValue) > double.Epsilon)
                {
                    _LeftRSSILevelValue = newValue;
                    RaisePropertyChanged(() => LeftRSSILevelValue);
                }
            }
        }
        private double _LeftRSSILevelValue;

        public double RightRSSILevelValue
        {
            get => _RightRSSILevelValue;

            set
            {
                // Scaled the same way as the left level, so 100 becomes 1.0.
                var newValue = value / 100.0;
                if (Math.Abs(newValue - _RightRSSILevelValue) > double.Epsilon)
                {
                    _RightRSSILevelValue = newValue;
                    RaisePropertyChanged(() => RightRSSILevelValue);
                }
            }
        }
        private double _RightRSSILevelValue;

        public PelnoDor SuccessColor => SharedThemeManager.LightTheme.BrandAlternate;
        public PelnoDor FailureColor => SharedThemeManager.LightTheme.Element;
        public PelnoDor HeaderBackgroundColor => SharedThemeManager.LightTheme.BackgroundDialog;
        public PelnoDor LeftProgressBarTintColor
        {
            get => _LeftProgressBarTintColor;
            set
            {
                if (value != _LeftProgressBarTintColor)
                {
                    _LeftProgressBarTintColor = value;
                    RaisePropertyChanged(() => LeftProgressBarTintColor);
                }
            }
        }
        private PelnoDor _LeftProgressBarTintColor;

        public PelnoDor RightProgressBarTintColor
        {
            get => _RightProgressBarTintColor;
            set
            {
                if (value != _RightProgressBarTintColor)
                {
                    _RightProgressBarTintColor = value;
                    RaisePropertyChanged(() => RightProgressBarTintColor);
                }
            }
        }

        private PelnoDor _RightProgressBarTintColor;

        public bool IsLeftRSSVisible
        {
            get => _isLeftRSSVisible;
            set
            {
                    // SetProperty stores the value and raises the notification only when the value
                    // differs.
                    SetProperty(ref _isLeftRSSVisible, value, nameof(IsLeftRSSVisible));
            }
        }
        private bool _isLeftRSSVisible;

        public bool IsRightRSSVisible
        {
            get => _isRightRSSVisible;
            set
            {
                SetProperty(ref _isRightRSSVisible, value, nameof(IsRightRSSVisible));
            }
        }
        private bool _isRightRSSVisible;

        /// <summary>
        /// Both styles start from the same theme entry. The constructor then gives the failure
        /// style the failure colour.
        /// </summary>
        private FontStyle SuccessLabelFontStyle = SharedThemeManager.LightTheme.FontStyles.SmartButtonLeft;
        private FontStyle FailureLabelFontStyle = SharedThemeManager.LightTheme.FontStyles.SmartButtonLeft;

        public RSSIViewModel(IHearingModel hearingModel)
        {
            // Set before the label models are built, so FailureLabelModel is created with the
            // failure text colour.
            FailureLabelFontStyle.TextColor = FailureColor;

            Header = new LabelViewModel
            {
                Text = new StringsIds("FinderSignalStrengthLabel").ToUpper(),
                FontStyle = SharedThemeManager.LightTheme.FontStyles.Button1,
            };
            SubHeader = new LabelViewModel
            {
                Text = new StringsIds("FinderSignalBarsBody"),
                FontStyle = SharedThemeManager.LightTheme.FontStyles.CaptionLeft,
            };
            SuccessLabelModel = new LabelViewModel
            {
                Text = new StringsIds(),
                FontStyle = SuccessLabelFontStyle,
            };
            FailureLabelModel = new LabelViewModel
            {
                Text = new StringsIds(),
                FontStyle = FailureLabelFontStyle,
            };

            LeftRSSILabel = new LabelViewModel
            {
                Text = new StringsIds("FinderSignalStrengthBarLabelLeft"),
                FontStyle = SuccessLabelFontStyle,
            };
            RightRSSILabel = new LabelViewModel
            {
                Text = new StringsIds("FinderSignalStrengthBarLabelRight"),
                FontStyle = SuccessLabelFontStyle,
            };

            // A percentage of 0 gives a stored fraction of 0. Because the backing field already
            // holds 0, no change notification is raised.
            LeftRSSILevelValue = 0.0;
            RightRSSILevelValue = 0.0;
            // The backing fields are assigned directly, so no PropertyChanged is raised during
            // construction.
            _LeftProgressBarTintColor = SuccessColor;
            _RightProgressBarTintColor = SuccessColor;

            _HearingModel = hearingModel;
            // Demo mode is checked before any hearing system is attached. This is possible because
            // the timer only reads _HearingSystem when it fires.
            CheckDemoMode();
            _HearingModel.CurrentHearingSystemChanged += HearingModelCurrentHearingSystemChanged;
            // Sets _HearingSystem, HiLeft and HiRight. The pairing check and the configuration
            // switch below depend on those fields.
            AttachToHearingSystem(_HearingModel.CurrentHearingSystem);
            _HearingModel.PropertyChanged += HearingModelPropertyChanged;
            if (_HearingModel.DemoMode == false)
            {
                // Relies on the order of the HearingInstrumentState values: any state ordered
                // before Paired shows the failure tint. In demo mode the success tint is kept.
                if (HiLeft.State < HearingInstrumentState.Paired)
                {
                    LeftProgressBarTintColor = FailureColor;
                }
                if (HiRight.State < HearingInstrumentState.Paired)
                {
                    RightProgressBarTintColor = FailureColor;
                }
            }

            // Any configuration not listed leaves both visibility flags at their default of false,
            // so no bar is shown.
            switch (_HearingSystem.Configuration)
            {
                case HearingSystemConfiguration.Right:
                    IsRightRSSVisible = true;
                    IsLeftRSSVisible = false;
                    break;
                case HearingSystemConfiguration.Left:
                    IsRightRSSVisible = false;
                    IsLeftRSSVisible = true;
                    break;
                case HearingSystemConfiguration.BiLateral:
                case HearingSystemConfiguration.BiLateralTwoCI:
                    IsRightRSSVisible = true;
                    IsLeftRSSVisible = true;
                    break;
            }

        }
        #endregion

        #region ViewModel lifecycle
        public override void ViewDestroy(bool viewFinishing = true)
        {
            base.ViewDestroy(viewFinishing);
            // The instrument and model handlers are removed here; the demo timer stays until
            // Dispose.
            if (_HearingModel != null)
            {
                _HearingModel.CurrentHearingSystemChanged -= HearingModelCurrentHearingSystemChanged;
                _HearingModel.PropertyChanged -= HearingModelPropertyChanged;
            }
            // Detach returns early for a null system, so this call is harmless after Dispose has
            // cleared the fields.
            DetachFromHearingSystem(_HearingSystem);
        }
        #endregion

        #region HearingSystem/HearingModel
        private void AttachToHearingSystem(IHearingSystem newHearingSystem)
        {
            // The fields must be replaced before subscribing, because the event handlers and
            // SomethingSeemsWrongWithHI read HiLeft and HiRight.
            _HearingSystem = newHearingSystem;
            HiLeft = _HearingSystem.Left;
            HiRight = _HearingSystem.Right;

            HiLeft.PropertyChanged += HiPropertyChanged;
            HiRight.PropertyChanged += HiPropertyChanged;

            HiLeft.RSSIUpdated += LeftRSSI_Updated;
            HiRight.RSSIUpdated += RightRSSI_Updated;
            // Refreshes every binding, since the instruments, and with them the readings and
            // states, may have changed all at once.
            this.RaiseAllPropertiesChanged();
        }

        private void DetachFromHearingSystem(IHearingSystem oldHearingSystem)
        {
            if (oldHearingSystem == null)
            {
                return;
            }

            oldHearingSystem.Left.PropertyChanged -= HiPropertyChanged;
            oldHearingSystem.Right.PropertyChanged -= HiPropertyChanged;

            oldHearingSystem.Left.RSSIUpdated -= LeftRSSI_Updated;
            oldHearingSystem.Right.RSSIUpdated -= RightRSSI_Updated;
        }

        /// <summary>
        /// Detaching first means the old system's instruments stop feeding readings into this view
        /// model before the new system's instruments start.
        /// </summary>
        private void HearingModelCurrentHearingSystemChanged(IHearingSystem oldHearingSystem, IHearingSystem newHearingSystem)
        {
            DetachFromHearingSystem(oldHearingSystem);
            AttachToHearingSystem(newHearingSystem);
        }

        private void HearingModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a DemoMode change is handled. The property name is taken from the expression,
            // so it matches "DemoMode".
            if (e.PropertyName == PropertyUtility.GetPropertyName(() => _HearingModel.DemoMode))
            {
                // Both sides are re-tinted before the timer is started or stopped, so the colours
                // match the instrument states under the new mode.
                SomethingSeemsWrongWithHI(HiLeft);
                SomethingSeemsWrongWithHI(HiRight);
                CheckDemoMode();
            }
        }
        
        private void HiPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any property change on either instrument re-evaluates that instrument's tint. The
            // instrument's Side value decides which bar is affected.
            var hi = sender as IHearingInstrument;
            SomethingSeemsWrongWithHI(hi);
        }

        public event EventHandler RSSIWasUpdated;

        private void LeftRSSI_Updated(object sender, RssiUpdatedEventArgs e)
        {
            var rssiInfo = e.RSSIInfo;
            // The percent value goes through the setter, which turns it into a 0 to 1 fraction for
            // the bar.
            LeftRSSILevelValue = rssiInfo.CurrentValuePercent;
         }

        private void RightRSSI_Updated(object sender, RssiUpdatedEventArgs e)
        {
            var rssiInfo = e.RSSIInfo;
            RightRSSILevelValue = rssiInfo.CurrentValuePercent;
        }


        /// <summary>
        /// Tints the side's RSSI level with the failure color if the hi is not carried any longer
        /// </summary>
        public bool SomethingSeemsWrongWithHI(IHearingInstrument hi)
        {
            // Only the Carried and Worn states count as healthy. For example, a Paired instrument
            // that is neither carried nor worn gets the failure tint.
            var hasFailure = (hi.State != HearingInstrumentState.Carried) && (hi.State != HearingInstrumentState.Worn);

            if (hasFailure)
            {
                // Any side other than Left is treated as the right instrument.
                if (hi.Side == HearingInstrumentSide.Left)
                {
                    LeftProgressBarTintColor = FailureColor;
                    // The failure label takes the side's bar label text, so it names the side that
                    // failed.
                    FailureLabelModel.Text = LeftRSSILabel.Text;
                }
                else
                {
                    RightProgressBarTintColor = FailureColor;
                    FailureLabelModel.Text = RightRSSILabel.Text;
                }
            }
            else
            {
                if (hi.Side == HearingInstrumentSide.Left)
                {
                    LeftProgressBarTintColor = SuccessColor;
                    SuccessLabelModel.Text = LeftRSSILabel.Text;
                }
                else
                {
                    RightProgressBarTintColor = SuccessColor;
                    SuccessLabelModel.Text = RightRSSILabel.Text;
                }
            }

            // Raised on every call, whether or not the tint actually changed.
            RSSIWasUpdated.Raise(this, EventArgs.Empty);
            return hasFailure;
        }

        #endregion

        #region Demo
        private void GenerateRandomRssiValues()
        {
            // Only paired instruments in the Carried state get a random value. Worn or other
            // instruments keep their last reading.
            foreach (IHearingInstrument hearingInstrument in _HearingSystem.GetPairedHearingInstruments())
            {
                if (hearingInstrument.State == HearingInstrumentState.Carried)
                {
                    // Next(0, 101) yields an integer from 0 to 100 inclusive. The setter turns it
                    // into a fraction, so 42 is shown as 0.42.
                    int demoValue = new Random().Next(0, 101);
                    if (hearingInstrument.Side == HearingInstrumentSide.Left)
                    {
                        LeftRSSILevelValue = demoValue;
                    }
                    else
                    {
                        RightRSSILevelValue = demoValue;
                    }
                }
            }
        }

        private void CheckDemoMode()
        {
            if (_HearingModel.DemoMode)
            {
                DemoRSSITimerStart();
            }
            else
            {
                // The timer is stopped only if it is running. Stopping also clears the field, so
                // the next start creates a fresh timer.
                if (_DemoRSSITimer != null && _DemoRSSITimer.TimerRunning)
                {
                    DemoRSSITimerStop();
                }
            }
        }

        private void DemoRSSITimerStart()
        {
            // Lazy creation hooks up the expiry handler once per timer instance. After a stop, a
            // new timer gets its own handler.
            if (_DemoRSSITimer == null)
            {
                // DemoTimerValue is in seconds, so the demo readings change about once a second.
                _DemoRSSITimer = new Timer(TimeSpan.FromSeconds(DemoTimerValue));
                _DemoRSSITimer.timerExpired += DemoRSSITimerTimedOut;
            }

            // The check for a running timer keeps repeated DemoMode notifications from starting
            // the same timer again.
            if (!_DemoRSSITimer.TimerRunning)
            {
                _DemoRSSITimer.StartTimer();
            }
        }

        private void DemoRSSITimerStop()
        {
            if (_DemoRSSITimer != null)
            {
                _DemoRSSITimer.StopTimer();
                // Dropping the reference lets CheckDemoMode and DemoRSSITimerStart tell a stopped
                // demo apart from a timer that is only paused.
                _DemoRSSITimer = null;
            }
        }

        private Timer _DemoRSSITimer;
        private void DemoRSSITimerTimedOut(object sender, EventArgs e)
        {
            // New values are generated first, and then the timer is re-armed so that the next tick
            // follows.
            GenerateRandomRssiValues();
            // Re-arming on each expiry keeps the demo updating for as long as the timer instance
            // exists.
            _DemoRSSITimer.Restart();
        }

        private bool inScreenShotMode = false;
        public bool InScreenShotMode
        {
            get => inScreenShotMode;
            set
            {
                inScreenShotMode = value;
                if (inScreenShotMode)
                {
                    // The timer is stopped but kept. A later CheckDemoMode in demo mode would find
                    // it not running and start it again.
                    _DemoRSSITimer?.StopTimer();
                    // Fixed values go through the percentage setter, so the bars show 0.2 and 0.8.
                    // Setting the flag back to false does not restore live or random values.
                    LeftRSSILevelValue = 20.0;
                    RightRSSILevelValue = 80.0;
                }
            }
        }
        #endregion

        #region IDisposable
        public void Dispose()
        {
            Dispose(true);
            // The finalizer has nothing left to do after an explicit Dispose, so finalization is
            // skipped.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Called with false from the finalizer, so no managed objects are touched there. A
            // second Dispose finds the model and timer already null and only calls the null-safe
            // detach.
            if (disposing)
            {
                if (_HearingModel != null)
                {
                    _HearingModel.CurrentHearingSystemChanged -= HearingModelCurrentHearingSystemChanged;
                    _HearingModel.PropertyChanged -= HearingModelPropertyChanged;
                }
                // Detach has to run before _HearingSystem is cleared, because it needs the
                // system's instruments to unsubscribe.
                DetachFromHearingSystem(_HearingSystem);
                // This is the only place where a running demo timer is stopped once the view has
                // gone.
                DemoRSSITimerStop();

                HiLeft = null;
                HiRight = null;
                _HearingSystem = null;
                _HearingModel = null;
            }
        }
        ~RSSIViewModel()
        {
            Dispose(false);
        }
        #endregion
    }
}
