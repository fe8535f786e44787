/*
 * Shows a home-screen card whose background color, sharp and blurred background images, center
 * cards and smart buttons are driven by MvvmCross bindings to a CardViewModel. The constructor
 * builds its own binding context and binding set. Assigning DataContext first seeds the color and
 * alphas directly, then hands the model to the bindings. Later binding updates animate the color
 * fade and the crossfade between the sharp and blurred images.
 */
using System;
using Android.Animation;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Areas.Home.Cards.CardCenter;
using Gandalf.Droid.Areas.Home.Cards.SmartButtons;
using Gandalf.Droid.Extensions;
using Gandalf.Home;
using Gandalf.Nudging;
using MvvmCross.Binding.Attributes;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.ExtensionMethods;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Views;
using Android.Graphics;


namespace Gandalf.Droid.Areas.Home.Cards
{
    [Register("gandalf.droid.areas.home.cards.CardView")]
    public class CardView : CardLayout, IMvxBindingContextOwner
    {
        private bool _cardMuted;
        private Color _cardColor;
        private float _cardAlpha = 0.3f;

        public CardView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        void Initialize()
        {
            // The blurred image starts hidden and both images are enlarged by 1.2. CardAlpha and
            // the DataContext setter only give an alpha to an image whose alpha is already above
            // zero.
            _cardBlurredBgImage.Alpha = 0.0f;
            _cardBlurredBgImage.ScaleX = 1.2f;
            _cardBlurredBgImage.ScaleY = 1.2f;
            _cardBgImage.ScaleX = 1.2f;
            _cardBgImage.ScaleY = 1.2f;
            BindingContext = new MvxAndroidBindingContext(Context, new MvxSimpleLayoutInflaterHolder(new MvxLayoutInflater(Context)));

            var set = this.CreateBindingSet<CardView, CardViewModel>();

            set.Bind(this).For(v => v.CardBackgroundAnimated).To(vm => vm.BackgroundColor);
            set.Bind(_cardBgImage).For("ImageSrc").To(vm => vm.CenterCardBackgroundImage);
            set.Bind(_cardBlurredBgImage).For("ImageBlurredSrc").To(vm => vm.CenterCardBackgroundImage);
            set.Bind(this).For(t => t.CardMuted).To(s => s.CenterUnmuteButtonVisible);
            set.Bind(this).For(v => v.CardAlpha).To(vm => vm.CenterCardBackgroundImageAlpha);
            set.Bind(_cardCenterContainer).For(v => v.CenterCards).To(vm => vm.CenterCards);
            set.Bind(this).For(v => v.AreSmartButtonsVisible).To(vm => vm.SmartButtonsVisible);

            set.Bind(_smartButtonsContainer).For(v => v.ItemsSource).To(vm => vm.SmartButtons);
            set.Bind(this).For(v => v.IsVolumeVisible).To(vm => vm.CenterVolumeVisible);

            set.Apply();
            // These tags mark the card and its smart-button row as nudge targets.
            Tag = NudgeItem.Cards.ToNudgeItemTag();
            _smartButtonsContainer.Tag = NudgeItem.QuickButtonsAll.ToNudgeItemTag();
        }

        public ImageView CardBackgroundView => _cardBgImage;

        public ImageView CardBlurredBackgroundView => _cardBlurredBgImage;

        public Color CardBackgroundAnimated
        {
            get => _cardColor;
            set
            {
                // Without a DataContext the value is dropped. An equal value is skipped, so
                // pushing the same color again does not restart the 650 ms fade from the old ARGB
                // to the new one.
                if (DataContext != null && _cardColor != value)
                {
                    var backgroundColorAnimation = ObjectAnimator.OfArgb(_cardBackgroundColor, "backgroundColor", _cardColor.ToArgb(),
                        value.ToArgb());
                    backgroundColorAnimation.SetDuration(650);
                    backgroundColorAnimation.Start();
                    _cardColor = value;
                }
            }
        }

        public float CardAlpha
        {
            get => _cardAlpha;
            set
            {
                // Zero, negative and unchanged values are ignored. Only an image that is currently
                // showing takes the new alpha: with the sharp image at 0.3 and the blurred one at
                // 0, setting 0.5 gives 0.5 and 0.
                if (value > 0 && Math.Abs(_cardAlpha - value) >= Single.Epsilon)
                {
                    _cardAlpha = value;
                    _cardBgImage.Alpha = _cardBgImage.Alpha > 0 ? _cardAlpha : 0;
                    _cardBlurredBgImage.Alpha = _cardBlurredBgImage.Alpha > 0 ? _cardAlpha : 0;
                }
            }
        }

        public bool CardMuted
        {
            get => _cardMuted;
            set
            {
                if (DataContext != null && _cardMuted != value)
                {
                    _cardMuted = value;

                    // This crossfades the two images. With _cardAlpha 0.3, muting fades the
                    // blurred image to 0.3 and the sharp one to 0, and unmuting does the reverse.
                    float newAlpha = _cardMuted ? _cardAlpha : 0;
                    float oldAlpha = _cardAlpha - newAlpha;
                    _cardBgImage.Animate().Alpha(oldAlpha).SetDuration(650);
                    _cardBlurredBgImage.Animate().Alpha(newAlpha).SetDuration(650);
                }
            }
        }

        #region Smartbuttons

        /// <summary>
        /// The flag is inverted: volume counts as visible when the smart-button container is fully
        /// transparent, so true hides the buttons and false shows them.
        /// </summary>
        public bool IsVolumeVisible
        {
            get => Math.Abs(_smartButtonsContainer.Alpha) < Single.Epsilon;
            set
            {
                if (IsVolumeVisible != value)
                {
                    _smartButtonsContainer.Alpha = value ? 0 : 1;
                }
            }
        }

        #endregion

        #region DataContext

        public IMvxBindingContext BindingContext { get; set; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.BindingContext.ClearAllBindings();
            }
            base.Dispose(disposing);
        }

        [MvxSetToNullAfterBinding]
        public virtual object DataContext
        {
            get => BindingContext.DataContext;
            set
            {
                // State is seeded from the model before the bindings receive it, so matching
                // values pushed by the first binding pass hit the setters' change checks and skip
                // the animations. The color is taken fully opaque.
                if (value is CardViewModel cardVm)
                {
                    _cardColor = cardVm.BackgroundColor.ToDroidColor(1);
                    _cardBackgroundColor.SetBackgroundColor(_cardColor);
                    _cardAlpha = cardVm.CenterCardBackgroundImageAlpha;
                    _cardBgImage.Alpha = _cardBgImage.Alpha > 0 ? _cardAlpha : 0;
                    _cardBlurredBgImage.Alpha = _cardBlurredBgImage.Alpha > 0 ? _cardAlpha : 0;
                    _cardMuted = cardVm.CenterUnmuteButtonVisible;
                    // The blurred image gets _cardAlpha when muted, else 0, and the sharp image
                    // gets the rest: alpha 0.3 and unmuted gives sharp 0.3 and blurred 0.
                    _cardBgImage.Alpha = (_cardAlpha - (_cardBlurredBgImage.Alpha = _cardMuted ? _cardAlpha : 0));
                }

                // Any other value, including null, reaches the binding context without seeding.
                BindingContext.DataContext = value;
            }
        }

        /// <summary>
        /// This returns null without a DataContext and throws if the DataContext holds another
        /// type.
        /// </summary>
        protected CardViewModel ViewModel => (CardViewModel)DataContext;

        #endregion
    }
}
