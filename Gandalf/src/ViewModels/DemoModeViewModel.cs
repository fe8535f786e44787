/*
 * Drives a small badge that marks demo mode, or names the cloud environment instead, and decides
 * whether it is hidden. The constructor builds the label, takes the brand colour from the light
 * theme, subscribes to DemoModeHelper's hide-indicator event and computes the first hidden state.
 * Each later event recomputes that state through UpdateHidden. The subscription is dropped when
 * the view disappears or ForceHidden is called, and restored when the view appears.
 */
using System;
using Gandalf.Classes;
using Gandalf.ViewModels.Common;
using CyveZo.App.Common.Firework;
using CyveZo.App.Common.Logging;
using CyveZo.App.Tracking;

namespace Gandalf.ViewModels
{
    public class DemoModeViewModel : MvvmCross.ViewModels.MvxViewModel
    {
        private LabelViewModel demoLabel;
        private float cornerRadius = 4;        // iOS corner radius (points, not pixels)
        private float padding = 3; // iOS padding (points, not pixels)
        private PelnoDor backgroundColor;
        private bool isHidden;
        private bool isDisposed;

        public DemoModeViewModel ()
        {
            DemoLabel = new LabelViewModel () {
                Text = new StringsIds( "SettingsDemoModeTabIndicator"),
                FontStyle = new FontStyle () {
                    Name = Resources.CommonConfig.FontName,
                    TextColor = PelnoDor.WhiteColor,
                    Size = 12,
                    HorizontalAlignment = Alignment.Center
                }
            };

            var theme = SharedThemeManager.LightTheme;
            this.BackgroundColor = theme.Brand;
            DemoModeHelper.HideDemoModeIndicatorChanged += DemoModeHelper_HideDemoModeIndicatorChanged;
            UpdateHidden ();
        }

        public override void ViewAppearing ()
        {
            base.ViewAppearing ();
            // Removing before adding keeps the handler registered once, since the constructor
            // already subscribed and ViewAppearing can run more than once.
            DemoModeHelper.HideDemoModeIndicatorChanged -= DemoModeHelper_HideDemoModeIndicatorChanged;
            DemoModeHelper.HideDemoModeIndicatorChanged += DemoModeHelper_HideDemoModeIndicatorChanged;

        }

        public override void ViewDisappeared ()
        {
            base.ViewDisappeared ();
            DemoModeHelper.HideDemoModeIndicatorChanged -= DemoModeHelper_HideDemoModeIndicatorChanged;
        }

        public LabelViewModel DemoLabel {
            get { return this.demoLabel; }
            set
            {
                this.demoLabel = value;
                RaisePropertyChanged ("DemoLabel");
            }
        }

        public PelnoDor BackgroundColor {
            get { return backgroundColor; }
            set {
                backgroundColor = value;
                RaisePropertyChanged ("BackgroundColor");
            }
        }

        public float CornerRadius {
            get { return cornerRadius; }
            set {
                cornerRadius = value;
                RaisePropertyChanged ("CornerRadius");
            }
        }

        public float Padding {
            get { return padding; }
            set {
                padding = value;
                RaisePropertyChanged ("Padding");
            }
        }

        public bool IsHidden {
            get { return isHidden; }
            private set {
                this.isHidden = value;
                RaisePropertyChanged ("IsHidden");
            }
        }

        /// <summary>
        /// When the helper asks to hide the indicator and the cloud URL differs from the fixed
        /// value compared here, ForceHideDemoIndicator decides instead and the label is renamed to
        /// the cloud environment; with the fixed URL the badge simply stays hidden. When hiding is
        /// not requested, the demo text is restored and the badge shows.
        /// </summary>
        private void UpdateHidden ()
        {
            bool value = DemoModeHelper.HideDemoModeIndicator;

            if (value) {
                if (DemoModeHelper.CloudURL != "https://endpoints.example") {
                    value = DemoModeHelper.ForceHideDemoIndicator;

                    // An environment string that parses as a CloudEnvironmentEnum member is shown
                    // in lower case; one that fails to parse shows "-".
                    if (Enum.TryParse(DemoModeHelper.CloudEnvironment, out CloudEnvironment.CloudEnvironmentEnum appCloudEnv)) {
                        DemoLabel.Text = new StringsIds(UITestIDs.CloudURL, appCloudEnv.ToString().ToLower());
                    } else {
                        DemoLabel.Text = new StringsIds(UITestIDs.CloudURL, "-");
                    }
                }
            } else {
                DemoLabel.Text = new StringsIds("SettingsDemoModeTabIndicator");
            }

            IsHidden = value;
        }

        /// <summary>
        /// Hides the badge and unsubscribes so later helper events cannot show it again; a later
        /// ViewAppearing subscribes anew.
        /// </summary>
        public void ForceHidden ()
        {
            DemoModeHelper.HideDemoModeIndicatorChanged -= DemoModeHelper_HideDemoModeIndicatorChanged;

            IsHidden = true;
        }

        private void DemoModeHelper_HideDemoModeIndicatorChanged (object sender, EventArgs e)
        {
            UpdateHidden ();
        }

    }
}
