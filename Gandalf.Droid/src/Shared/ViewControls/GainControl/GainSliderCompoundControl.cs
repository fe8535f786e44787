/*
 * Stacks a volume text, a GainSliderControl and a one-line title vertically, overlapping them
 * slightly, and binds them to a GainSliderViewModel's VolumeText, Slider and Title. The volume
 * text stays collapsed until a drag starts. The inner slider reports begin, change and end to this
 * control as its parent, which animates the text in or out. Each call is then passed up to this
 * control's own parent when that parent is also an IGainSliderImplicitHost, naming this control as
 * host.
 */
using Android.Content;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Widget;
using Android.Views;
using Gandalf.Droid.Cross.Bindings;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.ViewControls.Base;
using Gandalf.ViewModels.FineTuning;
using MvvmCross.Binding.BindingContext;
using System.Linq.Expressions;

namespace Gandalf.Droid.Shared.ViewControls.GainControl
{
    public class GainSliderCompoundControl : LinearLayoutBase<GainSliderCompoundControl, GainSliderViewModel>, IGainSliderImplicitHost
    {
        TextView level;
        GainSliderControl slider;
        LabelControl title;

        public GainSliderCompoundControl(Context context)
            : base(context) {
            Initialize(context);
        }

        public GainSliderCompoundControl(Context context, IAttributeSet attrs)
            : base(context, attrs) {
            Initialize(context, attrs);
        }

        public GainSliderCompoundControl(Context context, IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr) {
            Initialize(context, attrs, defStyleAttr);
        }

        void Initialize(Context context, IAttributeSet attrs = null, int defStyleAttr = 0, int defStyleRes = 0) {
            this.SetClipChildren(false);
            this.Orientation = Orientation.Vertical;

            level = new TextView(context);
            level.Typeface = SharedThemeManager.DarkTheme.FontStyles.CardVolume3Active.FullName.GetTypefaceFromString();
            // TextSize is in scaled pixels, so the theme size is divided by density: 48 at density
            // 3.0 gives 16.
            level.TextSize = SharedThemeManager.DarkTheme.FontStyles.CardVolume3Active.Size / Resources.DisplayMetrics.Density;
            level.Gravity = GravityFlags.Center;
            slider = new GainSliderControl(context, null);
            title = new LabelControl(context);

            LayoutParams lp = new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
            lp.Gravity = GravityFlags.CenterHorizontal;
            //overlap level and slider
            lp.BottomMargin = (int)(Resources.DisplayMetrics.Density * -15.0f);
            AddView(level, lp);

            lp = new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
            // Weight 1 gives the slider the height left after the text and the title.
            lp.Weight = 1;
            lp.Gravity = GravityFlags.CenterHorizontal;
            AddView(slider, lp);

            lp = new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
            lp.Gravity = GravityFlags.CenterHorizontal;
            //overlap slider and title
            lp.TopMargin = (int)(Resources.DisplayMetrics.Density * -15.0f);
            AddView(title, lp);
            //should always have a single line only
            title.SetMaxLines(1);
            title.SetMinLines(1);
            title.TextAlignment = TextAlignment.Center;
            title.Ellipsize = TextUtils.TruncateAt.End;

        }

        protected override void OnPrepareControl(MvxFluentBindingDescriptionSet<GainSliderCompoundControl, GainSliderViewModel> set) {

            // The label receives the title view model as its own DataContext instead of a string.
            set.Bind(title).For(mn => mn.DataContext).To(m => m.Title);

            set.Bind(level).For(mn => mn.Text).To(m => m.VolumeText.Text.Text);

            set.Bind(level).For(v => v.BindTestIdentifier()).To(vm => vm.VolumeText.Text.UITestID);


            //Bind Slider
            set.Bind(slider).For(mn => mn.DataContext).To(m => m.Slider);
        }

        /// <summary>
        /// Replaces the theme size set in Initialize with a raw pixel value.
        /// </summary>
        internal float TextSizeInPixels {
            set {
                level.SetTextSize(ComplexUnitType.Px, value);
            }
        }

        public string Title {
            get {
                return title.Text;
            }
            set {
                title.Text = value;
            }
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b) {
            base.OnLayout(changed, l, t, r, b);
            // Each bounds change collapses the text to zero scale and pushes it down by its full
            // height, hiding it until a drag begins.
            if (changed) {
                level.TranslationY = level.Height;
                level.ScaleY = level.ScaleX = 0;
            }
        }

        public void SliderValueChanged(View host, GainSliderControl slider, float value) {
            if (Parent is IGainSliderImplicitHost implicitHost) {
                // The incoming host argument is dropped, so the outer parent sees this control as
                // host.
                implicitHost.SliderValueChanged(this, slider, value);
            }
        }

        public void SliderValueChangeBegin(View host, GainSliderControl slider) {
            level.Animate().ScaleX(1).ScaleY(1).TranslationY(0).SetDuration(300).Start();

            if (Parent is IGainSliderImplicitHost implicitHost) {
                implicitHost.SliderValueChangeBegin(this, slider);
            }
        }

        public void SliderValueChangeEnd(View host, GainSliderControl slider) {
            // Hides the text again, sliding it down by only half its height.
            level.Animate().ScaleX(0).ScaleY(0).TranslationY(level.Height / 2).SetDuration(300).Start();

            if (Parent is IGainSliderImplicitHost implicitHost) {
                implicitHost.SliderValueChangeEnd(this, slider);
            }
        }
    }
}
