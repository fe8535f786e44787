/*
 * Lays out three SelectableView children in a row of equal widths, each bound to one of
 * SeverityPickerViewModel's three choices. The constructor converts dp to pixels, sets this
 * layout's own params and padding, adds the children, gives each child a weighted width, and then
 * queues a delayed binding. No orientation is set, so the LinearLayout default of horizontal
 * applies.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Areas.Personal.ROS.CellViews;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.GNBindableLayouts;
using Gandalf.Droid.Shared.ViewControls.Base;
using Gandalf.ROS.RSR;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Views;

namespace Gandalf.Droid.Areas.Personal.ROS.Layouts
{
    public class SeverityPickerLayout : GNLinearLayout
    {
        #region Bindings
        /// <summary>
        /// These fields are protected so that a subclass overriding BindView can bind them.
        /// </summary>
        protected SelectableView _firstChoice;
        protected SelectableView _secondChoice;
        protected SelectableView _thirdChoice;

        private int _leftMargin;
        private int _elementMargin;
        private int _height;
        #endregion

      
        public SeverityPickerLayout(Context context) : base(context)
        {
            Initialize();
        }


        private void Initialize()
        {
            // At density 2, the 15, 8 and 64 dp values become 30, 16 and 128 px.
            _leftMargin = (int) Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, 15f, Context.Resources.DisplayMetrics);
            _elementMargin = (int)Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, 8f, Context.Resources.DisplayMetrics);
            _height = (int)Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, 64f, Context.Resources.DisplayMetrics);

            // This layout's own params are set to fill the parent's width and wrap its content's
            // height.
            this.AddLinearLayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            // Padding is added only at the top, which separates the row from the element above it.
            SetPadding(0, _elementMargin, 0, 0);
            SetMinimumHeight(_height);

            _firstChoice = new SelectableView(Context);
            AddView(_firstChoice);

            _secondChoice = new SelectableView(Context);
            AddView(_secondChoice);

            _thirdChoice = new SelectableView(Context);
            AddView(_thirdChoice);

            SetupLayouts();
            BindView();
        }
        private void SetupLayouts()
        {
            // Width 0 with weight 1 splits the space left after margins evenly. At 360 px wide and
            // density 1, the margins total 15+8+8+15 = 46 px, leaving about 104 px for each
            // choice.
            _firstChoice.AddLinearLayoutParams(0, ViewGroup.LayoutParams.MatchParent, 1).AppendGravity(GravityFlags.CenterVertical).AppendMargins(_leftMargin, 0 ,_elementMargin,0);
            _secondChoice.AddLinearLayoutParams(0, ViewGroup.LayoutParams.MatchParent, 1).AppendGravity(GravityFlags.CenterVertical).AppendMargins(0, 0, _elementMargin, 0);
            _thirdChoice.AddLinearLayoutParams(0, ViewGroup.LayoutParams.MatchParent, 1).AppendGravity(GravityFlags.CenterVertical).AppendMargins(0, 0, _leftMargin, 0);
        }

        /// <summary>
        /// Because Initialize calls this from the constructor, an override runs before the
        /// subclass's constructor body.
        /// </summary>
        protected virtual void BindView()
        {
            BindingContext = new MvxAndroidBindingContext(Context, new MvxSimpleLayoutInflaterHolder(new MvxLayoutInflater(Context)));
            // The binding set is applied only once a data context is supplied, and it maps the
            // three children in order to FirstChoice, SecondChoice and ThirdChoice.
            MvvmCross.Binding.BindingContext.MvxBindingContextOwnerExtensions.DelayBind(this, () =>
            {
                var set = MvvmCross.Binding.BindingContext.MvxBindingContextOwnerExtensions.CreateBindingSet<SeverityPickerLayout, SeverityPickerViewModel>(this);
                set.Bind(_firstChoice).To(vm => vm.FirstChoice);
                set.Bind(_secondChoice).To(vm => vm.SecondChoice);
                set.Bind(_thirdChoice).To(vm => vm.ThirdChoice);
                set.Apply();

            });
        }
    }
}
