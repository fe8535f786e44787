/*
 * Builds one program row in code: a switch and two text views in a linear layout, each view given
 * a layout weight of 1. The bindings to a TestPageProgramViewModel are registered through
 * DelayBind, so they attach once the row receives its item. The switch reflects and toggles
 * availability, and each text view shows a name, runs a command when tapped and takes its selected
 * state from the view model. Both text views use one color list built from two dark-theme colors.
 */
using Android.Widget;
using Android.Content;
using MvvmCross.Binding.BindingContext;
using Gandalf.Droid.Shared;
using Gandalf.Droid.Shared.GNBindableLayouts;
using Gandalf.Droid.Shared.Graphics;
using Gandalf.ViewModels.TestPage;

namespace Gandalf.Droid.Areas.TestPage
{
    public class ProgramItemControl : GNLinearLayout<TestPageProgramViewModel>
    {
        public ProgramItemControl(Context context) : base(context)
        {
            // Every constructor routes to the same Initialize, so the children are created however
            // the row is instantiated.
            Initialize(context);
        }

        public ProgramItemControl(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public ProgramItemControl(Context context, Android.Util.IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        private void Initialize(Context context)
        {
            // Create UI controls programmatically
            //Left/RightToggle
            var toggleLayoutParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent, 1.0F);
            var leftToggleButton = new Switch(Context)
            {
                LayoutParameters = toggleLayoutParams
            };

            // With a weight of 1.0 on all three children, any spare space along the layout is
            // divided equally among them.
            var leftTextViewLayoutParams = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.WrapContent, LinearLayout.LayoutParams.WrapContent, 1.0F);
            var leftButton = new TextView(Context)
            {
                LayoutParameters = leftTextViewLayoutParams
            };

            // The right text view reuses the left view's params object, so the two always get the
            // same size rules.
            var rightButton = new TextView(Context)
            {
                LayoutParameters = leftTextViewLayoutParams
            };

            // One color state list, built from the dark theme's Brand and Element colors, is
            // shared by both text views; the Selected bindings below set the view state the list
            // is keyed on.
            var textColorController = ColorStateListFactory.CreateSelectedList(SharedThemeManager.DarkTheme.Brand, SharedThemeManager.DarkTheme.Element);
            leftButton.SetTextColor(textColorController);
            rightButton.SetTextColor(textColorController);

            AddView(leftToggleButton);
            AddView(leftButton);
            AddView(rightButton);

            // The bindings wait for a DataContext, since the list item is assigned after the row
            // is constructed.
            this.DelayBind(() =>
            {
                var set = this.CreateBindingSet<ProgramItemControl, TestPageProgramViewModel>();
                //Left Toggle
                set.Bind(leftToggleButton).For("Click").To(vm => vm.AvailableToggleCommand);
                // This is the switch's default (checked) binding to ToggleAvailable, separate from
                // the tap command above.
                set.Bind(leftToggleButton).To(vm => vm.ToggleAvailable);
                //left text view
                set.Bind(leftButton).To(vm => vm.NameLeft);
                // Tapping a plain TextView runs LeftButtonSelectedCommand through the Click
                // binding; nothing else in the row handles the tap.
                set.Bind(leftButton).For("Click").To(vm => vm.LeftButtonSelectedCommand);
                // Binding Selected lets SelectedLeft switch the view's state and, with it, the
                // text color chosen from the state list.
                set.Bind(leftButton).For(v => v.Selected).To(vm => vm.SelectedLeft);
                //Right text view
                set.Bind(rightButton).To(vm => vm.NameRight);
                set.Bind(rightButton).For("Click").To(vm => vm.RightButtonSelectedCommand);
                set.Bind(rightButton).For(v => v.Selected).To(vm => vm.SelectedRight);
                // Nothing is bound until Apply runs, inside the delayed block.
                set.Apply();
            });
        }
    }
}
