/*
 * Holds the state for an alert glyph drawn as an icon surrounded by two rings, plus the flag that
 * starts and stops their animation. The constructor builds both rings and the icon. It then
 * installs a default tap behaviour that toggles IsAnimating and leaves the animation stopped.
 * Views bind to Rings, AlertIcon, IsAnimating and TapAction through change notifications.
 * AnimationDuration and each ring's Radius raise none, so later changes to them are not announced.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using MvvmCross.ViewModels;
using CyveZo.App.Common.Extensions;

namespace Gandalf.ViewModels.Common
{
    public class AnimatedAlertViewModel : MvxViewModel
    {
        /// <summary>
        /// Both rings share this static theme colour, read once when the type is first used.
        /// </summary>
        private static readonly PelnoDor DefaultStrokeColor = SharedThemeManager.DarkTheme.Alert;
        private const string AlertIconName = "con_alert_m";

        private IconViewModel alertIcon;
        private float animationDuration;
        private bool isAnimating;
        private const float DefaultRadius = 15.0f;
        private Action<AnimatedAlertViewModel> tapAction;

        public ObservableCollection<AnimatedAlertRingViewModel> Rings { get; private set; } = new ObservableCollection<AnimatedAlertRingViewModel>();

        public AnimatedAlertViewModel()
        {
            // The rings share colour and radius and differ in stroke and scale: ring1 has the
            // thicker stroke (1.5) and the smaller MaxScale (1.5), ring2 the thinner stroke (0.6)
            // and the larger MaxScale (2.0).
            AnimatedAlertRingViewModel ring1 = new AnimatedAlertRingViewModel { StrokeColor = DefaultStrokeColor, StrokeWidth = 1.5f, MaxScale = 1.5f, Radius = DefaultRadius };
            AnimatedAlertRingViewModel ring2 = new AnimatedAlertRingViewModel { StrokeColor = DefaultStrokeColor, StrokeWidth = 0.6f, MaxScale = 2.0f, Radius = DefaultRadius };

            Rings.Add(ring1);
            Rings.Add(ring2);

            AlertIcon = new IconViewModel
            {
                NormalColor = PelnoDor.Empty,
                IconName = AlertIconName
            };
            // The default acts on the instance passed in, so invoking TapAction with this view
            // model starts a stopped animation and stops a running one.
            TapAction = x => x.IsAnimating = !x.IsAnimating;
            AnimationDuration = 3.0f;
            IsAnimating = false;
        }

        public IconViewModel AlertIcon
        {
            get => alertIcon;

            set
            {
                alertIcon = value;
                RaisePropertyChanged(() => AlertIcon);
            }
        }

        public float AnimationDuration
        {
            get => animationDuration;

            // No change notification is raised, so a new duration set after binding is not
            // announced.
            set => animationDuration = value;
        }

        public bool IsAnimating
        {
            get => isAnimating;

            set
            {
                isAnimating = value;
                RaisePropertyChanged(() => IsAnimating);
            }
        }

        public Action<AnimatedAlertViewModel> TapAction
        {
            get => tapAction;

            set
            {
                tapAction = value;
                RaisePropertyChanged(() => TapAction);
            }
        }
    }

    /// <summary>
    /// Item type for Rings; each setter raises its own name through CallerMemberName, except
    /// Radius, which only stores the value.
    /// </summary>
    public class AnimatedAlertRingViewModel : INotifyPropertyChanged
    {
        private PelnoDor strokeColor;
        private float strokeWidth;
        private float maxScale;
        private float radius;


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
