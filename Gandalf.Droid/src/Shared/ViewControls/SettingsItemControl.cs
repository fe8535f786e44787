/*
 * Builds one settings row from an inflated layout, with a header, a description, an icon, a
 * switch, and a slider with a label on each side. Initialize adds the layout only if its children
 * are not already there. It then looks up the subviews, styles the slider labels and sets the
 * starting visibility from the view model, in that order. SetupBindings then ties the subviews to
 * view model properties. The slider and its labels are bound only when the view model enables them
 * at that moment.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using Gandalf.Droid.Cross.Bindings;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.ViewControls.SliderControl;
using Gandalf.Droid.Shared.ViewControls.SwitchControl;
using Gandalf.Droid.Cross.CustomViewTemplate;
using Gandalf.ViewModels.SettingsItem;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;


namespace Gandalf.Droid.Shared.ViewControls
{
    public class SettingsItemControl : ConstraintLayout, ICustomDroidView<SettingsItemControl, BaseSettingsItemViewModel>
    {
        /// <summary>
        /// Resolved through the binding extension on each access; SetControlVisibility,
        /// SetupBindings and CreateRoundedLabelDrawable all read it, so the view model must be
        /// reachable whenever they run.
        /// </summary>
        BaseSettingsItemViewModel ViewModel => this.ViewModel<SettingsItemControl, BaseSettingsItemViewModel>();
        LabelControl _header;
        LabelControl _description;
        ImageView _icon;
        SwitchControl.SwitchControl _switch;
        SeekBarControl _slider;
        LabelControl _leftSliderLabel;
        LabelControl _rightSliderLabel;
        /// <summary>
        /// Set in OnFinishInflate when the control is created from XML with its children already
        /// inside, so InflateIfNotInflated does not add a second copy of the layout.
        /// </summary>
        bool _wasInflated;


        public SettingsItemControl(Context context) : base(context)
        {
            this.InitializeCustomView();
        }

        public SettingsItemControl(Context context, IAttributeSet attrs) : base(context, attrs) 
        {
            this.InitializeCustomView();
        }

        public IMvxBindingContext BindingContext { get; set; }

        /// <summary>
        /// Forwards to BindingContext, so either accessor fails if BindingContext has not been
        /// assigned yet.
        /// </summary>
        public object DataContext
        {
            get => this.BindingContext.DataContext;
            set => this.BindingContext.DataContext = value;
        }

        /// <summary>
        /// Order matters: the subviews exist only after inflation, SetupView dereferences the
        /// slider labels found by LoadSubviews, and SetControlVisibility needs the switch and
        /// slider fields.
        /// </summary>
        public void Initialize()
        {
            this.InflateIfNotInflated();
            this.LoadSubviews();
            this.SetupView();
            this.SetControlVisibility();
        }

        protected override void OnFinishInflate()
        {
            base.OnFinishInflate();
            this._wasInflated = true;
        }

        private void LoadSubviews()
        {
            this._header = this.FindViewById<LabelControl>(Resource.Id.settings_item_header);
            this._switch = this.FindViewById<SwitchControl.SwitchControl>(Resource.Id.settings_item_switch);
            // The switch gets its tint once, right after lookup, before any binding touches it.
            this._switch.TintDefaultColors();
            this._icon = this.FindViewById<ImageView>(Resource.Id.settings_item_icon);
            this._slider = this.FindViewById<SeekBarControl>(Resource.Id.settings_item_slider);
            this._leftSliderLabel = this.FindViewById<LabelControl>(Resource.Id.settings_item_left_slider_label);
            this._rightSliderLabel = this.FindViewById<LabelControl>(Resource.Id.settings_item_right_slider_label);
            this._description = this.FindViewById<LabelControl>(Resource.Id.settings_item_description);
        }

        private void InflateIfNotInflated()
        {
            if(this._wasInflated) return;
            // Passing this as the root attaches the layout's views directly as children of this
            // control; the returned view is not needed.
            var view = LayoutInflater.FromContext(this.Context).Inflate(Resource.Layout.settings_item_layout, this);
        }

        private void SetupView()
        {
            // Turning off child and padding clipping lets subviews draw past their own bounds and
            // into this control's padding.
            SetClipChildren(false);
            SetClipToPadding(false);
            // Each label gets its own drawable, so the two backgrounds are separate objects.
            this._leftSliderLabel.Background = this.CreateRoundedLabelDrawable();
            this._rightSliderLabel.Background = this.CreateRoundedLabelDrawable();
        }

        private void SetControlVisibility()
        {
            // A disabled switch becomes Invisible and keeps its space in the row, while the slider
            // and its labels below become Gone and free their space.
            _switch.Visibility = this.ViewModel.SwitchSetting.Item1
                ? ViewStates.Visible
                : ViewStates.Invisible;

            this._slider.Visibility = ViewModel.SliderSetting.Item1
                ? ViewStates.Visible
                : ViewStates.Gone;

            _leftSliderLabel.Visibility = ViewModel.SliderLabelsOn
                ? ViewStates.Visible
                : ViewStates.Gone;

            _rightSliderLabel.Visibility = ViewModel.SliderLabelsOn
                ? ViewStates.Visible
                : ViewStates.Gone;
        }

        public void SetupBindings(MvxFluentBindingDescriptionSet<SettingsItemControl, BaseSettingsItemViewModel> set)
        {
            set.Bind(_header).To(vm => vm.Header);
            set.Bind(_description).To(vm => vm.Description);
            set.Bind(_switch).To(vm => vm.Switch);
            // The SwitchVisible binding can change the switch's visibility later, after the
            // starting value set in SetControlVisibility.
            set.Bind(_switch).For(v => v.BindVisible()).To(vm => vm.SwitchVisible);
            set.Bind(_icon).For(v => v.BindResourceName()).To(vm => vm.Icon.IconName);
            // Checked once when bindings are built; a slider setting turned on afterwards gets no
            // slider bindings.
            if (ViewModel.SliderSetting.Item1)
            {
                set.Bind(_slider).To(vm => vm.Slider);
                set.Bind(_slider).For(v => v.BindVisible()).To(vm => vm.SliderVisible);
            }

            if (ViewModel.SliderLabelsOn)
            {
                set.Bind(_leftSliderLabel).To(vm => vm.LeftSliderLabel);
                set.Bind(_rightSliderLabel).To(vm => vm.RightSliderLabel);
                set.Bind(_leftSliderLabel).For(v => v.BindVisible()).To(vm => vm.SliderVisible);
                set.Bind(_rightSliderLabel).For(v => v.BindVisible()).To(vm => vm.SliderVisible);
            }
        }

        protected virtual Drawable CreateRoundedLabelDrawable()
        {
            var d = new GradientDrawable();
            d.SetShape(ShapeType.Rectangle);
            // GradientDrawable takes the radius in pixels, so the rounding does not scale with
            // screen density.
            d.SetCornerRadius(25);
            d.SetColor(ViewModel.SliderLabelBackgroundColor.ToDroidColor().ToArgb());
            return d;
        }

        /// <summary>
        /// A width of 0 means match-constraints inside a ConstraintLayout parent, so the parent's
        /// constraints must supply the width.
        /// </summary>
        public static SettingsItemControl CreateDefault(Context context)
        {
            return new SettingsItemControl(context)
            {
                Id = GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(
                    0,
                    ViewGroup.LayoutParams.WrapContent)
            };
        }
    }
}
