/*
 * Drives a row of charging dots for a battery indicator, owning five dot models and a
 * ShouldAnimate flag derived from charging state and battery level. Setting IsCharging or
 * BatteryLevel recomputes ShouldAnimate from Animate, which is true only while charging below
 * BatteryLevel.Full. The setter then raises change notifications so views can start or stop the
 * dot animation. IsConnected and AnimationDuration are stored alongside but do not feed
 * ShouldAnimate. Each dot carries the three theme colours copied from this view model.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using MvvmCross.ViewModels;
using CyveZo.App.Common.Extensions;

namespace Gandalf.ViewModels.Common
{
    public class AnimatedChargingViewModel : MvxViewModel
    {
        public enum ChargingDots
        {
            NoDots = 0,
            Dot1 = 1,
            Dot2 = 2,
            Dot3 = 3,
            Dot4 = 4,
            Dot5 = 5
        }
        /// <summary>
        /// The count of dots created comes from the highest enum member: Dot5 casts to 5.
        /// </summary>
        private static readonly int NumberofChargingDots = (int)ChargingDots.Dot5;

        private float animationDuration;
        private bool isCharging;
        private bool isConnected;
        private Managers.BatteryLevel _batteryLevel;
        private bool isAnimating;
        private const float DefaultRadius = 3.5f;

        public ObservableCollection<AnimatedChargingDotViewModel> Dots { get; private set; } = new ObservableCollection<AnimatedChargingDotViewModel>();

        /// <summary>
        /// Relies on the ordering of the BatteryLevel enum: while charging, any level that compares
        /// below Full animates, and Full or above does not.
        /// </summary>
        public bool Animate
        {
            get => IsCharging && BatteryLevel < Managers.BatteryLevel.Full;
        }
        /// <summary>
        /// These are instance field initialisers, so they run before the constructor body copies
        /// them into each dot.
        /// </summary>
        public readonly PelnoDor DefaultColor = SharedThemeManager.DarkTheme.Background3;
        public readonly PelnoDor ChargingColor = SharedThemeManager.DarkTheme.Success;
        public readonly PelnoDor LowbatteryColor = SharedThemeManager.DarkTheme.Alert;


        public AnimatedChargingViewModel(Managers.BatteryLevel batteryLevel)
        {
            for (int i = 0; i < NumberofChargingDots; i++)
            {
                Dots.Add(new AnimatedChargingDotViewModel { StrokeColor = DefaultColor, ChargingColor = ChargingColor, BatteryLowColor = LowbatteryColor, StrokeWidth = 1.5f, Radius = DefaultRadius, MaxScale = 2.0f });
            }
            // Set through the field to skip notifications; ShouldAnimate is computed once, when
            // BatteryLevel is assigned below, and comes out false because charging is off.
            isCharging = false;
            AnimationDuration = 3.0f;
            BatteryLevel = batteryLevel;
        }

        public bool IsCharging
        {
            get => isCharging;

            set
            {
                isCharging = value;
                // ShouldAnimate is recomputed before the events fire, so listeners see the updated
                // value. BatteryLevel is raised as well, so bindings that depend on both values
                // refresh when only the charging state changes. Example: with the level below
                // Full, setting IsCharging true gives true and setting it false gives false.
                ShouldAnimate = Animate;
                RaisePropertyChanged(() => IsCharging);
                RaisePropertyChanged(() => BatteryLevel);
            }
        }

        public bool IsConnected
        {
            get => isConnected;

            set
            {
                isConnected = value;
                RaisePropertyChanged(() => IsConnected);
            }
        }

        public float AnimationDuration
        {
            get => animationDuration;

            set => animationDuration = value;
        }

        public Managers.BatteryLevel BatteryLevel
        {
            get => _batteryLevel;
            set
            {
                _batteryLevel = value;
                // Example: while charging, moving BatteryLevel to Full sets ShouldAnimate to
                // false, and moving it back below Full sets it to true.
                ShouldAnimate = Animate;
                RaisePropertyChanged(() => BatteryLevel);
            }
        }

        /// <summary>
        /// Backed by isAnimating and normally written by the IsCharging and BatteryLevel setters; a
        /// direct assignment holds only until the next recompute.
        /// </summary>
        public bool ShouldAnimate
        {
            get => isAnimating;

            set
            {
                isAnimating = value;
                RaisePropertyChanged(() => ShouldAnimate);
            }
        }
    }

    /// <summary>
    /// Item type for Dots, raising per-property changes through CallerMemberName; Radius is the one
    /// property that raises none.
    /// </summary>
    public class AnimatedChargingDotViewModel : INotifyPropertyChanged
    {
        private PelnoDor strokeColor;
        private PelnoDor chargingColor;
        private PelnoDor batteryLowColor;
        private float strokeWidth;
        private float radius;
        private float maxScale;

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = null)
        {
            PropertyChanged.Raise(this, name);
        }

        public PelnoDor StrokeColor
        {
            get => strokeColor;

            set
            {
                strokeColor = value;
                OnPropertyChanged();
            }
        }
        public PelnoDor BatteryLowColor
        {
            get => batteryLowColor;

            set
            {
                batteryLowColor = value;
                OnPropertyChanged();
            }
        }

        public PelnoDor ChargingColor
        {
            get => chargingColor;

            set
            {
                chargingColor = value;
                OnPropertyChanged();
            }
        }
        public float StrokeWidth
        {
            get => strokeWidth;

            set
            {
                strokeWidth = value;
                OnPropertyChanged();
            }
        }

        public float Radius
        {
            get => radius;

            set => radius = value;
        }

        public float MaxScale
        {
            get => maxScale;

            set
            {
                maxScale = value;
                OnPropertyChanged();
            }
        }
    }
}
