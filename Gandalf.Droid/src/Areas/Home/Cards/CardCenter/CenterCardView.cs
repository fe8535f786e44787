/*
 * Draws a card's centre area: a main icon with a mute icon over it, a title, two small icons in
 * the top corners, a volume text overlay and two side labels. Initialize creates and adds the
 * children, then Bind wires MvvmCross bindings from CenterCardViewModel to the children and to
 * this view's own animated properties. OnMeasure sizes the children from the parent's spec sizes.
 * OnLayout places the volume, labels and corner icons, then chooses a stacked or side-by-side
 * icon/title layout from the measured height. The DataContext setter seeds the animated
 * properties' backing fields without animation, so the setters only animate on later changes.
 */
using System;
using System.Linq;

using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using AndroidX.Core.Content;

using MvvmCross.Binding.BindingContext;
using MvvmCross.Commands;

using CyveZo.Common.Model;

using Gandalf.Droid.Areas.Home.Cards.SmartButtons;
using Gandalf.Droid.Cross.Bindings;
using Gandalf.Droid.Extensions;
using Gandalf.ViewModels.Home.Cards;

namespace Gandalf.Droid.Areas.Home.Cards.CardCenter
{
    public class CenterCardView : ViewGroup, IMvxBindingContextOwner
    {
        private CardAutosizeLabelControl _title;
        private ScalingImageView _icon;
        private ScalingImageView _muteIcon;
        private ImageView _baseIcon;
        private TSGAnimatedIcon _tsgIcon;
        private CardCenterVolume _volume;
        private TextView _leftLabel;
        private TextView _rightLabel;
        /// <summary>
        /// Layout-only region box: measured as exactly 80% of this view, then laid out around the
        /// icon and title so its bounds can position and clamp them.
        /// </summary>
        private View _iconAndText;
        private View _cardBackground;
        /// <summary>
        /// Shared by all instances; UnMuteVisible gives the fading-in icon the accelerate curve and
        /// the fading-out icon the decelerate curve.
        /// </summary>
        private static readonly AccelerateInterpolator AccelerateInterpolator = new AccelerateInterpolator(1.2f);
        private static readonly DecelerateInterpolator DecelerateInterpolator = new DecelerateInterpolator(1.2f);
        /// <summary>
        /// Inset in pixels of the two corner icons from the top and side edges.
        /// </summary>
        private int _topIconsPadding;

        private bool _isVolumeVisible;
        private bool _tsgAnimationVisible;
        private bool _unmuteVisible;
        /// <summary>
        /// Last title colour applied, used as the start colour of the next colour animation.
        /// </summary>
        private Color _titleColor;

        public CenterCardView(Context context) : base(context)
        {
            Initialize();
        }

        public CenterCardView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public CenterCardView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        /// <summary>
        /// Bind must run last: it creates BindingContext, which the DataContext getter and every
        /// animated setter depend on, and its bindings target all the children created above.
        /// </summary>
        private void Initialize()
        {
            // 5dp converted to pixels, e.g. 10 px at a density of 2.0.
            _topIconsPadding = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 5, Context.Resources.DisplayMetrics);

            _iconAndText = this.InitAndAdd<View>(-1, null);

            _baseIcon = new ImageView(Context) { Id = Resource.Id.cardCenterBaseIcon };
            this.AddView(_baseIcon);

            _tsgIcon = new TSGAnimatedIcon(Context) { Id = Resource.Id.cardCenterTsgIcon };
            this.AddView(_tsgIcon);

            _muteIcon = new ScalingImageView(Context);
            this.AddView(_muteIcon);

            _icon = new ScalingImageView(Context);
            
            this.AddView(_icon);

            _title = new CardAutosizeLabelControl(Context)
            {
                Text = "TEST",
                Id = Resource.Id.cardCenterTitle,
                Gravity = GravityFlags.Center
            };
            _title.SetTextColor(Color.White);
            _title.SetTextStyle(SharedThemeManager.DarkTheme.FontStyles.CardTitle1Active);
            _title.SetMaxLines(1);
            this.AddView(_title);

            _volume = this.InitAndAdd<CardCenterVolume>(-1, null);
            // The volume overlay starts transparent; IsVolumeVisible switches it and the other
            // children.
            _volume.Alpha = 0;
            _volume.Typeface = SharedThemeManager.DarkTheme.FontStyles.CardTitle1Active.FullName.GetTypefaceFromString();

            _leftLabel = this.InitAndAdd<TextView>(-1, null);
            _rightLabel = this.InitAndAdd<TextView>(-1, null);
            // Each label gets 30dp on its outer edge and 15dp towards the centre; the right label
            // mirrors the left.
            _leftLabel.SetPadding(this.Context.GetPxValue(30), 0, this.Context.GetPxValue(15), 0);
            _rightLabel.SetPadding(this.Context.GetPxValue(15), 0, this.Context.GetPxValue(30), 0);

            SetupSideLabel(_leftLabel, global::Resources.Strings.ConnectivityLeftHITitle);
            SetupSideLabel(_rightLabel, global::Resources.Strings.ConnectivityRightHITitle);

            // The setter drops the last two characters, so this becomes "card_mute" and
            // ScalingImageView appends its own size suffix.
            _muteIcon.ImageBaseName = "card_mute_l";
            _muteIcon.Alpha = 0f;
            _muteIcon.SetColorFilter(SharedThemeManager.DarkTheme.Brand.ToDroidColor(), PorterDuff.Mode.Multiply);
            // Lets children draw past this view's bounds, as the volume overlay can when its
            // height includes the smart buttons.
            SetClipChildren(false);
            Bind();
        }

        /// <summary>
        /// Both side labels share the SmartButtonLeft font and the CardTitle2ActiveLeft text
        /// colour, whichever side they are on.
        /// </summary>
        private void SetupSideLabel(TextView sideLabel, string text)
        {
            sideLabel.Text = text;
            sideLabel.Typeface = SharedThemeManager.DarkTheme.FontStyles.SmartButtonLeft.GetTypeface();
            sideLabel.TextSize = SharedThemeManager.DarkTheme.FontStyles.SmartButtonLeft.Size;
            sideLabel.SetTextColor(SharedThemeManager.DarkTheme.FontStyles.CardTitle2ActiveLeft.TextColor.ToDroidColor());
            sideLabel.Gravity = GravityFlags.Center;
        }

        /// <summary>
        /// A plain ViewGroup has no binding context, so one is built here. Several bindings target
        /// this view's own properties, so view model changes pass through their animated setters
        /// instead of setting children directly.
        /// </summary>
        private void Bind()
        {
            BindingContext = new MvvmCross.Platforms.Android.Binding.BindingContext.MvxAndroidBindingContext(
                Context, new MvvmCross.Platforms.Android.Views.MvxSimpleLayoutInflaterHolder(
                    new MvvmCross.Platforms.Android.Binding.Views.MvxLayoutInflater(Context)));

            var set = this.CreateBindingSet<CenterCardView, CenterCardViewModel>();

            set.Bind(_icon).For(t => t.ImageBaseName).To(vm => vm.Icon);
            set.Bind(_icon).For("Tint").To(vm => vm.IconTintColor);
            set.Bind(_icon).For(v => v.BindTestIdentifier()).To(vm => vm.Icon);

            set.Bind(_title).To(vm => vm.Title);
            set.Bind(this).For(v => v.AnimatedTitleColor).To(vm => vm.TitleColor);

            set.Bind(_volume).To(vm => vm.CenterVolume.Text);
            set.Bind(_volume).For(v => v.BindTestIdentifier()).To(vm => vm.CenterVolume.UITestID);
            // The volume text follows TitleColor directly, without the animation the title gets.
            set.Bind(_volume).For("TextColor").To(vm => vm.TitleColor);

            set.Bind(_leftLabel).For("Visible").To(vm => vm.LeftVolumeLabelVisible);
            set.Bind(_rightLabel).For("Visible").To(vm => vm.RightVolumeLabelVisible);

            set.Bind(_baseIcon).For("ImageSrc").To(vm => vm.BaseIcon);
            set.Bind(_baseIcon).For("Tint").To(vm => vm.TopIconTintColor);
            set.Bind(_baseIcon).For(v => v.BindTestIdentifier()).To(vm => vm.BaseIcon);

            set.Bind(_tsgIcon.Image).For("ImageSrc").To(vm => vm.TsgIcon);
            set.Bind(_tsgIcon.Image).For("Tint").To(vm => vm.TopIconTintColor);
            set.Bind(_tsgIcon.Image).For(v => v.BindTestIdentifier()).To(vm => vm.TsgIcon);
            set.Bind(_tsgIcon.AnimatedIcon).For(t => t.AnimationRunning).To(s => s.TsgAnimationRunning);

            set.Bind(this).For(t => t.TSGAnimationVisible).To(s => s.TsgAnimationVisible);
            set.Bind(this).For(t => t.UnMuteVisible).To(s => s.IsUnMuteVisible);

            // A target-less Bind binds to this view itself.
            set.Bind().For(t => t.IsVolumeVisible).To(vm => vm.CenterVolumeVisible);

            // Tapping anywhere on the view runs the view model's UnMuteCommand.
            set.Bind().For("Click").To(vm => vm.UnMuteCommand);

            set.Apply();
        }

        /// <summary>
        /// Uses only the sizes from the specs, not their modes, and always reports the parent's
        /// size as its own. The title and main icons are capped at 80% of the width, the corner
        /// icons at the full size, and the side labels take their natural size.
        /// </summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int parentHeight = MeasureSpec.GetSize(heightMeasureSpec);
            int parentWidth = MeasureSpec.GetSize(widthMeasureSpec);

            // measure the text
            _title.Measure(
                MeasureSpec.MakeMeasureSpec((int)(parentWidth * 0.8), MeasureSpecMode.AtMost),
                MeasureSpec.MakeMeasureSpec(parentHeight, MeasureSpecMode.Unspecified));

            // measure the icon and text
            _icon.Measure(
                MeasureSpec.MakeMeasureSpec((int)(parentWidth * 0.8), MeasureSpecMode.AtMost),
                MeasureSpec.MakeMeasureSpec((int)(parentHeight * 0.8), MeasureSpecMode.AtMost));
            _muteIcon.Measure(
                MeasureSpec.MakeMeasureSpec((int)(parentWidth * 0.8), MeasureSpecMode.AtMost),
                MeasureSpec.MakeMeasureSpec((int)(parentHeight * 0.8), MeasureSpecMode.AtMost));
            _baseIcon.Measure(
                MeasureSpec.MakeMeasureSpec(parentWidth, MeasureSpecMode.AtMost),
                MeasureSpec.MakeMeasureSpec(parentHeight, MeasureSpecMode.AtMost));
            _tsgIcon.Measure(
                MeasureSpec.MakeMeasureSpec(parentWidth, MeasureSpecMode.AtMost),
                MeasureSpec.MakeMeasureSpec(parentHeight, MeasureSpecMode.AtMost));

            _leftLabel.Measure(
                MeasureSpec.MakeMeasureSpec(parentWidth, MeasureSpecMode.Unspecified),
                MeasureSpec.MakeMeasureSpec(parentHeight, MeasureSpecMode.Unspecified));
            _rightLabel.Measure(
                MeasureSpec.MakeMeasureSpec(parentWidth, MeasureSpecMode.Unspecified),
                MeasureSpec.MakeMeasureSpec(parentHeight, MeasureSpecMode.Unspecified));

            // The volume overlay spans this view plus the smart buttons below it, using whatever
            // height the container last measured. Example: 200 px here plus 120 px of buttons
            // gives 320 px; with no container it stays at 200 px.
            var heightIncludingSmartButtons = SmartButtonsContainer != null ?
                SmartButtonsContainer.MeasuredHeight + parentHeight :
                parentHeight;

            var volumeWidth = parentWidth;
            _volume.Measure(
                MeasureSpec.MakeMeasureSpec(volumeWidth, MeasureSpecMode.Exactly),
                MeasureSpec.MakeMeasureSpec(heightIncludingSmartButtons, MeasureSpecMode.Exactly));

            // measure _iconAndText -> 80% of parent's width and height
            _iconAndText.Measure(
                MeasureSpec.MakeMeasureSpec((int)(parentWidth * 0.8), MeasureSpecMode.Exactly),
                MeasureSpec.MakeMeasureSpec((int)(parentHeight * 0.8), MeasureSpecMode.Exactly));

            // measure self
            SetMeasuredDimension(parentWidth, parentHeight);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            // The volume is centred horizontally from the top and can extend below this view's
            // bottom edge.
            _volume.Layout(MeasuredWidth / 2 - _volume.MeasuredWidth / 2, 0, MeasuredWidth / 2 + _volume.MeasuredWidth / 2, _volume.MeasuredHeight);
            // Shared baseline for both labels: half the volume height minus 15dp. Example: a
            // volume height of 320 px with 15dp = 30 px gives 130, so a 40 px label spans 90 to
            // 130.
            int middle = _volume.MeasuredHeight / 2 - this.Context.GetPxValue(15);
            _leftLabel.Layout(0, middle - _leftLabel.MeasuredHeight, _leftLabel.MeasuredWidth, middle);
            _rightLabel.Layout(MeasuredWidth - _rightLabel.MeasuredWidth, middle - _rightLabel.MeasuredHeight, MeasuredWidth, middle);
            
            _baseIcon.Layout(_topIconsPadding, _topIconsPadding,
                _topIconsPadding + _baseIcon.MeasuredWidth, _baseIcon.MeasuredHeight + _topIconsPadding);
            // Mirrors the base icon: right edge inset by the padding from the laid-out Width.
            _tsgIcon.Layout(Math.Abs(Width - (_tsgIcon.MeasuredWidth + _topIconsPadding)),
                _topIconsPadding, Math.Abs(Width - _topIconsPadding),
                _tsgIcon.MeasuredHeight + _topIconsPadding);

            // Runs last because it reads Width and Height, which are only set once this layout
            // pass has assigned this view's bounds.
            LayoutIconTitle();
        }

        /// <summary>
        /// Layouts the sounds card icon and title regarding the maximum allowed height (110dp)
        /// </summary>
        private void LayoutIconTitle()
        {
            // Example: at a density of 2.0 the limit is 220 px, so a 240 px tall card stacks the
            // icon above the title.
            var maxHeightAllowed = this.Context.GetPxValue(110);

            if (MeasuredHeight > maxHeightAllowed)
            {
                ShowIconAboveTitle();
            }
            else
            {
                ShowIconLeftOfTitle();
            }
        }

        /// <summary>
        /// Show icon above and title below
        /// </summary>
        private void ShowIconAboveTitle()
        {
            // "Region" box which contains both icon and title.
            // Constraint: "Region" must be always fully contained within the "_iconAndText" box.
            var regionHeight = _title.MeasuredHeight + _icon.MeasuredHeight;
            // Example: a 40 px title plus a 170 px icon gives 210 px, clamped to a region height
            // of 160 px.
            if (regionHeight > _iconAndText.MeasuredHeight)
                regionHeight = _iconAndText.MeasuredHeight;

            // "Region" centered
            var regionTop = Height / 2 - regionHeight / 2;
            // The region keeps the full measured width of the box and is only shortened in height.
            var regionLeft = Width / 2 - _iconAndText.MeasuredWidth / 2;
            _iconAndText.Layout(regionLeft, regionTop, regionLeft + _iconAndText.MeasuredWidth, regionTop + regionHeight);

            // "Title" below icon, horizontally centered
            var titleLeft = Width / 2 - _title.MeasuredWidth / 2;
            var titleRight = titleLeft + _title.MeasuredWidth;
            var titleBottom = _iconAndText.Bottom;                      // ensures "Title" is aligned just next to the bottom of "Region"
            var titleTop = titleBottom - _title.MeasuredHeight;

            // "Icon" above title, horizontally centered
            var iconBottom = titleTop;
            // When the region height was clamped, this top can land above the region, which the
            // check below corrects by shrinking the icon.
            var iconTop = iconBottom - _icon.MeasuredHeight;
            var iconLeft = _iconAndText.Left;
            var iconRight = _iconAndText.Right;

            // Constraints: Ensure "Title" and "Icon" are within the "Region"
            if (iconTop < _iconAndText.Top)
                iconTop = _iconAndText.Top;
            if (titleLeft < _iconAndText.Left)
                titleLeft = _iconAndText.Left;
            else if (titleRight > _iconAndText.Right)
                titleRight = _iconAndText.Right;

            // Apply layouting
            _title.Layout(titleLeft, titleTop, titleRight, titleBottom);
            // The icon spans the full region width; ScalingImageView picks its image variant from
            // these bounds.
            _icon.Layout(iconLeft, iconTop, iconRight, iconBottom);
            // The mute icon shares the icon's bounds, so the UnMuteVisible fade looks like an
            // in-place swap.
            _muteIcon.Layout(iconLeft, iconTop, iconRight, iconBottom);
        }

        /// <summary>
        /// Show icon at left of title
        /// </summary>
        private void ShowIconLeftOfTitle()
        {
            // "Region" box which contains both icon and title.
            // "Region" centered vertically and horizontally.
            var regionTop = Height / 2 - _iconAndText.MeasuredHeight / 2;
            var regionWidth = regionTop
                + _iconAndText.MeasuredHeight
                + this.Context.GetPxValue(10)                 // 10dp separation between "Icon" and "Title"
                + _title.MeasuredWidth;
            // The region is never wider than this view.
            if (regionWidth > MeasuredWidth)
                regionWidth = MeasuredWidth;

            // Centres the possibly capped region horizontally.
            var regionLeft = Width / 2 - regionWidth / 2;
            _iconAndText.Layout(regionLeft, regionTop, regionLeft + regionWidth, regionTop + _iconAndText.MeasuredHeight);

            // "Icon" inside "Region", on the left side, centered vertically, square size
            var iconTop = _iconAndText.Top;
            var iconBottom = _iconAndText.Bottom;
            var iconLeft = _iconAndText.Left;
            var iconRight = iconLeft + (_iconAndText.Bottom - _iconAndText.Top);    // icon is always square

            // Pulls the icon's bottom back inside the view when the region reaches past it.
            if (iconBottom > MeasuredHeight)
                iconBottom = Height;

            _icon.Layout(iconLeft, iconTop, iconRight, iconBottom);
            _muteIcon.Layout(iconLeft, iconTop, iconRight, iconBottom);

            // "Title" inside "Region", on the right side, 10dp away from icon
            var titleLeft = _icon.Right + this.Context.GetPxValue(10);
            var titleRight = _iconAndText.Right ;
            // Vertically centred on the view, shifted 5dp down.
            var titleTop = Height / 2 - _title.MeasuredHeight / 2 + this.Context.GetPxValue(5);
            var titleBottom = titleTop + _title.MeasuredHeight;

            // When the title does not fit to the right of the icon, the icon is collapsed to zero
            // size and the title is centred across the whole view. Example: region right 400, icon
            // right 180, a 20 px gap and a 250 px title give 450 > 400.
            if (titleRight < titleLeft + _title.MeasuredWidth)
            {
                _icon.Layout(0, 0, 0, 0);
                titleLeft = Width / 2 - _title.MeasuredWidth / 2;
                titleRight = titleLeft + _title.MeasuredWidth;
            }

            _title.Layout(titleLeft, titleTop, titleRight, titleBottom);
        }

        /// <summary>
        /// The background view's colour follows the view model's BackgroundColor through this
        /// view's binding context; the binding is applied at once.
        /// </summary>
        public void AddCardBackground(View cardBackground)
        {
            _cardBackground = cardBackground;

            this.CreateBinding(_cardBackground).For("BackgroundColor").To<CenterCardViewModel>(vm => vm.BackgroundColor).Apply();
        }

        /// <summary>
        /// Fades the title text colour from the previous colour to the new one over 650 ms. Changes
        /// are ignored while no data context is set, and a value equal to the seeded colour starts
        /// no animation.
        /// </summary>
        public Color AnimatedTitleColor
        {
            get { return _titleColor; }
            set
            {
                if (DataContext != null && _titleColor != value)
                {
                    ObjectAnimator.OfArgb(_title, "textColor", _titleColor.ToArgb(), value.ToArgb()).SetDuration(650).Start();
                    _titleColor = value;
                }
            }
        }

        /// <summary>
        /// Cross-fades the mute icon and the main icon over 650 ms, in either direction. Ignored
        /// without a data context or when the value is unchanged.
        /// </summary>
        public bool UnMuteVisible
        {
            get => _unmuteVisible;

            set
            {
                if (DataContext != null && value != _unmuteVisible)
                {
                    _unmuteVisible = value;

                    if (_unmuteVisible)
                    {
                        _muteIcon.Animate().Alpha(1).SetInterpolator(AccelerateInterpolator).SetDuration(650);
                        _icon.Animate().Alpha(0).SetInterpolator(DecelerateInterpolator).SetDuration(650);
                    }
                    else
                    {
                        _muteIcon.Animate().Alpha(0).SetInterpolator(DecelerateInterpolator).SetDuration(650);
                        _icon.Animate().Alpha(1).SetInterpolator(AccelerateInterpolator).SetDuration(650);
                    }
                }
            }
        }

        /// <summary>
        /// Fades the corner TSG icon in or out over 650 ms: start is 0 when it is being shown, 1
        /// when it is being hidden.
        /// </summary>
        public bool TSGAnimationVisible
        {
            get => _tsgAnimationVisible;

            set
            {
                if (DataContext != null && _tsgAnimationVisible != value)
                {
                    _tsgAnimationVisible = value;

                    var start = value ? 0 : 1;
                    // Made visible first so that a fade-out can be seen before the icon is
                    // removed.
                    _tsgIcon.Visibility = ViewStates.Visible;
                    Animator animator = ObjectAnimator.OfFloat(_tsgIcon, "alpha", start, 1 - start).SetDuration(650);
                    // Reads the field when the animation ends, so a toggle during the fade leaves
                    // the icon in the most recent state.
                    animator.AnimationEnd += (s, e) => { _tsgIcon.Visibility = _tsgAnimationVisible ? ViewStates.Visible : ViewStates.Gone; };
                    animator.Start();
                }
            }
        }

        /// <summary>
        /// Switches instantly, without animation, between the volume overlay and every other child.
        /// Only whichever of the mute or main icon is currently active gets its alpha restored; the
        /// other stays at 0.
        /// </summary>
        public bool IsVolumeVisible
        {
            get { return _isVolumeVisible; }
            set => this.SetProperty(ref _isVolumeVisible, value, (isVolumeVisible) =>
            {
                _title.Alpha = isVolumeVisible ? 0 : 1;
                if (_unmuteVisible)
                {
                    _muteIcon.Alpha = isVolumeVisible ? 0 : 1;
                }
                else
                {
                    _icon.Alpha = isVolumeVisible ? 0 : 1;
                }

                _baseIcon.Alpha = isVolumeVisible ? 0 : 1;
                _tsgIcon.Alpha = isVolumeVisible ? 0 : 1;
                _volume.Alpha = isVolumeVisible ? 1 : 0;
            }, nameof(IsVolumeVisible));
        }

        /// <summary>
        /// Read by OnMeasure to extend the volume overlay's height; when it is null there is no
        /// extension.
        /// </summary>
        public SmartButtonsContainer SmartButtonsContainer { get; set; }

        public IMvxBindingContext BindingContext { get; set; }
        public MvxCommand UnMuteCommand { get; set; }

        /// <summary>
        /// Bindings are cleared only on a managed dispose. BindingContext is set in every
        /// constructor, so it is non-null here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.BindingContext.ClearAllBindings();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Forwards to the binding context. For a CenterCardViewModel, the TSG visibility, the
        /// mute/icon alphas and the title colour are seeded directly first, so bound values that
        /// match them are ignored by the setters' change checks instead of animating. Any other
        /// value, including null, is passed through without seeding.
        /// </summary>
        [MvvmCross.Binding.Attributes.MvxSetToNullAfterBinding]
        public virtual object DataContext
        {
            get => this.BindingContext.DataContext;

            set
            {
                if (value is CenterCardViewModel viewModel)
                {
                    _tsgAnimationVisible = viewModel.TsgAnimationVisible;
                    _tsgIcon.Visibility = _tsgAnimationVisible ? ViewStates.Visible : ViewStates.Gone;

                    _unmuteVisible = viewModel.IsUnMuteVisible;
                    _muteIcon.Alpha = _unmuteVisible ? 1f : 0;
                    _icon.Alpha = 1 - _muteIcon.Alpha;

                    _titleColor = viewModel.TitleColor.ToDroidColor();
                    _title.SetTextColor(_titleColor);
                }

                this.BindingContext.DataContext = value;
            }
        }

        /// <summary>
        /// The cast throws when the data context is some other type; a null data context gives
        /// null.
        /// </summary>
        protected CenterCardViewModel ViewModel => (CenterCardViewModel)DataContext;
    }
}
