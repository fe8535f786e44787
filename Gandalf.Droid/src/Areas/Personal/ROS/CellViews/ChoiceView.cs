/*
 * Shows one tappable row: an icon followed by a text label, bound to a choice page element, where
 * a tap flips the element's selected flag. The constructor converts the dp sizes to pixels, adds
 * the icon before the text, hooks the click handler and then queues a delayed binding. Layout
 * params and margins are applied only inside that delayed callback, after the bindings are set. A
 * view model is present by then, so its indentation level can widen the icon's left margin before
 * the margin is used.
 */
using System.Drawing;
using Android.Content;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.GNBindableLayouts;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.ViewModels.Common.Pages;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Views;
using Orientation = Android.Widget.Orientation;

namespace Gandalf.Droid.Areas.Personal.ROS.CellViews
{
    public class ChoiceView : GNLinearLayout<ChoicePageElementViewModel>
    {
        private LabelControl _text;
        private ImageControl _icon;

        private int _iconMargin;
        private int _iconToTextMargin;
        private int _height;

        public ChoiceView(Context context) : base(context)
        {
            Initialize();
        }

        private void Initialize()
        {
            // Sizes are converted from dp with the display density: at density 2, the 10, 8 and 50
            // dp values become 20, 16 and 100 px.
            _iconMargin = (int)Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, 10f, Context.Resources.DisplayMetrics);
            _iconToTextMargin = (int)Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, 8f, Context.Resources.DisplayMetrics);
            _height = (int)Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, 50f, Context.Resources.DisplayMetrics);

            Orientation = Orientation.Horizontal;
            SetMinimumHeight(_height);

            _icon = new ImageControl(Context);
            // The handler is attached to the whole row rather than to the icon, so a tap anywhere
            // on the row toggles the choice.
            Click += ToggleSelectedState;
            AddView(_icon);

            _text = new LabelControl(Context);
            AddView(_text);

            BindView();
        }

        private void BindView()
        {
            BindingContext = new MvxAndroidBindingContext(Context, new MvxSimpleLayoutInflaterHolder(new MvxLayoutInflater(Context)));
            // DelayBind defers this block until a data context is supplied, which is why
            // SetupLayouts is called here and not from Initialize.
            MvvmCross.Binding.BindingContext.MvxBindingContextOwnerExtensions.DelayBind(this, () =>
            {
                var set = MvvmCross.Binding.BindingContext.MvxBindingContextOwnerExtensions.CreateBindingSet<ChoiceView, ChoicePageElementViewModel>(this);
                set.Bind(_text).To(vm => vm.Text);
                set.Bind(_icon).To(vm => vm.Icon);
                set.Apply();

                SetupLayouts();
            });
        }

        private void SetupLayouts()
        {
            if (ViewModel != null && ViewModel.IndentationLevel > 0f)
            {
                // Each indentation level adds three times the base margin: a 20 px margin at level
                // 1 becomes 20 + 20*3*1 = 80 px, and at level 0.5 it becomes 20 + 30 = 50 px.
                _iconMargin += (int) (_iconMargin * 3 * ViewModel.IndentationLevel);
            }
            ((ViewGroup.MarginLayoutParams)_icon.AddLinearLayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent).AppendGravity(GravityFlags.CenterVertical)).SetMargins(_iconMargin, 0, 0, 0);
            ((ViewGroup.MarginLayoutParams)_text.AddLinearLayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent).AppendGravity(GravityFlags.CenterVertical)).SetMargins(_iconToTextMargin, Context.GetPxValue(4f), Context.GetPxValue(4f), Context.GetPxValue(4f));
        }

        /// <summary>
        /// Inverting IsSelected on the view model is the only effect of a tap; any visual change
        /// comes back through the bindings.
        /// </summary>
        private void ToggleSelectedState(object sender, System.EventArgs e)
        {
            ViewModel.IsSelected = !ViewModel.IsSelected;
        }
    }
}
