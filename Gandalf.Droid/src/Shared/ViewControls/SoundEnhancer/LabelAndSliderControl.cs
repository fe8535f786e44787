/*
 * A vertical compound view that stacks a title label above a full-width slider and binds each
 * child's DataContext to a part of one SEFeatureViewModel. All constructors build the two children
 * the same way. OnPrepareControl connects the title and slider view models to the children and
 * binds the view model's Visible value by name. SetVisible switches the whole control between
 * shown and removed from layout.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Shared.ViewControls.Base;
using Gandalf.ViewModels.FineTuning;
using MvvmCross.Binding.BindingContext;

namespace Gandalf.Droid.Shared.ViewControls.SoundEnhancer
{
    [Register("LabelAndSliderControl")]
    public class LabelAndSliderControl : LinearLayoutBase<LabelAndSliderControl, SEFeatureViewModel>, Gandalf.Home.IBaseSlider
    {
        /// <summary>
        /// Both children are created once in Initialization and handed out unchanged by the Label
        /// and Slider properties.
        /// </summary>
        LabelControl label;
        Gandalf.Droid.Shared.ViewControls.SliderControl.SliderControl control;
        /// <summary>
        /// Holds the last value given to SetVisible and starts as false.
        /// </summary>
        bool currentVisible;

        public LabelAndSliderControl(Context context) : base(context)
        {
            Initialization();
        }

        public LabelAndSliderControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialization();
        }

        public LabelAndSliderControl(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialization();
        }

        void Initialization()
        {
            // Turning off clipping lets children draw outside this layout's bounds and padding.
            this.SetClipChildren(false);
            this.SetClipToPadding(false);

            Orientation = Orientation.Vertical;

            label = new LabelControl(this.Context);

            control = new Gandalf.Droid.Shared.ViewControls.SliderControl.SliderControl(this.Context);

            var paramsLabel = new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
            var paramsSlider = new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);

            // The 25 is in dp and converted to pixels, so at density 2 the label is indented by 50
            // px.
            paramsLabel.LeftMargin = (int)(Resources.DisplayMetrics.Density * 25);

            // Children are added in this order, so the label sits above the slider in the vertical
            // layout.
            this.AddView(label, paramsLabel);
            this.AddView(control, paramsSlider);
        }

        protected override void OnPrepareControl(MvxFluentBindingDescriptionSet<LabelAndSliderControl, SEFeatureViewModel> set)
        {
            // Each child receives its own slice of the feature view model as its DataContext: the
            // label gets Title and the slider gets Slider.
            set.Bind<LabelControl>(label).For(v => v.DataContext).To(m => m.Title);
            set.Bind<Gandalf.Droid.Shared.ViewControls.SliderControl.SliderControl>(control).For(v => v.DataContext).To(m => m.Slider);
            set.Bind().For("Visible").To(m => m.Visible);
        }

        public Gandalf.Droid.Shared.ViewControls.SliderControl.SliderControl Slider
        {
            get { return control; }
        }

        public LabelControl Label
        {
            get { return label; }
        }

        internal void SetVisible(bool visible)
        {
            // Visibility is only written when the value differs from the previous call. False maps
            // to Gone, so the control also gives up its layout space.
            if (currentVisible != visible)
            {
                currentVisible = visible;
                if (visible)
                    Visibility = ViewStates.Visible;
                else Visibility = ViewStates.Gone;
            }
        }
    }
}
