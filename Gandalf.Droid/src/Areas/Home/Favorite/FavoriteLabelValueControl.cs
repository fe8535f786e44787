/*
 * Abstract base for a row that shows a bold title, a right-aligned value label and a view of type
 * T placed below the title. Construction adds the three children and lays them out through
 * RelativeLayout rules. It then defers bindings until a data context arrives, at which point the
 * subclass's OnSetupBindings declares them against view model M. The layout takes every touch for
 * itself, so the children are display-only.
 */
#nullable disable
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gandalf.Converters;
using Gandalf.Droid.Cross.Converters;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Extensions.Autosizing;
using Gandalf.Droid.Shared.GNBindableLayouts;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.ViewModels;
using MvvmCross.Binding.BindingContext;
using RectF = Android.Graphics.RectF;

namespace Gandalf.Droid.Areas.Home.Favorite
{
    public abstract class FavoriteLabelValueControl<T, M> : GNRelativeLayout where T : View
        where M : MvvmCross.ViewModels.MvxViewModel
    {
        protected LabelControl _title, _value;
        protected T _slider;

        protected abstract void OnSetupBindings(MvxFluentBindingDescriptionSet<FavoriteLabelValueControl<T, M>, M> set);

        public FavoriteLabelValueControl(Context context) : base(context)
        {
            Initialize();
        }

        public FavoriteLabelValueControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public FavoriteLabelValueControl(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs,
            defStyle)
        {
            Initialize();
        }

        void Initialize()
        {
            SetClipChildren(false);
            // The order of creation together with the layout rules below decides position;
            // _title's Id is what the slider's Below rule refers to.
            _title = this.InitAndAdd<LabelControl>(Resource.Style.DefaultBoldText);
            _value = this.InitAndAdd<LabelControl>();
            _slider = this.InitAndAdd<T>();

            SetupLayouts();
            SetupBindings();
        }


        void SetupLayouts()
        {
            var titleLayoutParams = new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
            _title.LayoutParameters = titleLayoutParams;

            var valueLayoutParams = new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
            valueLayoutParams.AddRule(LayoutRules.AlignParentRight);
            _value.LayoutParameters = valueLayoutParams;

            // MarginStart and HeightParam are virtual and read from the base constructor, so an
            // override runs before the subclass's own constructor body and must not depend on its
            // fields.
            var settingLayoutParams = new LayoutParams(LayoutParams.MatchParent, HeightParam);
            settingLayoutParams.MarginStart = MarginStart;
            // 5dp above and below the slider, converted to pixels.
            settingLayoutParams.TopMargin = settingLayoutParams.BottomMargin = Context.GetPxValue(5);
            settingLayoutParams.AddRule(LayoutRules.Below, _title.Id);
            _slider.LayoutParameters = settingLayoutParams;
        }

        /// <summary>
        /// Default indent of 74dp before the slider; subclasses can change it.
        /// </summary>
        internal virtual int MarginStart => Context.GetPxValue(74);

        internal virtual int HeightParam => ViewGroup.LayoutParams.MatchParent;

        void SetupBindings()
        {
            // DelayBind waits for a data context, so the subclass's bindings are declared and
            // applied only once one is available.
            this.DelayBind(() =>
            {
                var set = this.CreateBindingSet<FavoriteLabelValueControl<T, M>, M>();
                OnSetupBindings(set);
                set.Apply();
            });
        }

        /// <summary>
        /// Returning true here routes the rest of the gesture to OnTouchEvent, so children never
        /// receive it.
        /// </summary>
        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            //Intercept every event and send it to OnTouchEvent to handle all inputs for the control
            return true;
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            //Do nothing with the touch event, as we don't want any interaction with the slider to scroll the ScrollView
            return true;
        }
    }
}
