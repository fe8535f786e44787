/*
 * Builds one settings row in code: a name label centred in a relative layout, with a switch and a
 * spinner stacked in the same slot on its left and another switch and spinner in the same slot on
 * its right. The bindings to an HISettingItemViewModel are registered through DelayBind, so they
 * are created only once a data context is present. On each side, HasOptionsLeft or HasOptionsRight
 * drives the spinner's visibility directly and the switch's visibility through an inverted
 * converter. As a result, a side shows its spinner when it has options and its switch when it does
 * not.
 */
using Android.Widget;
using Android.Content;
using Android.Runtime;
using MvvmCross.Binding.BindingContext;
using Gandalf.Droid.Shared;
using MvvmCross.Platforms.Android.Binding.Views;
using Gandalf.Droid.Shared.GNBindableLayouts;
using Gandalf.ViewModels.TestPage;
using MvvmCross.Plugin.Visibility;
using Switch=Android.Widget.Switch;

namespace Gandalf.Droid.Areas.TestPage
{
    /// <summary>
    /// The Register attribute exposes the class to Java under this fixed name, so Android code and
    /// layout XML can refer to it by that name.
    /// </summary>
    [Register("gandalf.droid.areas.testpage.HISettingControl")]
    public class HISettingControl : GNRelativeLayout<HISettingItemViewModel>
    {
        public HISettingControl(Context context) : base(context)
        {
            Initialize(context);
        }

        /// <summary>
        /// All three constructors run the same Initialize, so the row looks the same whether it is
        /// created in code or inflated with attributes.
        /// </summary>
        public HISettingControl(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public HISettingControl(Context context, Android.Util.IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        private void Initialize(Context context)
        {
            // Create UI controls programmatically
            var sectionNameTextViewLayoutParams = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
            // The name label is the anchor, and both side slots are positioned relative to it, so
            // it must stay centred with its id set.
            sectionNameTextViewLayoutParams.AddRule(LayoutRules.CenterInParent);
            TextView sectionName = new TextView(context)
            {
                LayoutParameters = sectionNameTextViewLayoutParams,
                Id = Resource.Id.hi_setting_control_sectionName,
            };

            var leftButtonLayoutParams = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
            // The LeftOf rule refers to the label by its Id, which is why the Id is assigned in
            // the label's initializer before this rule is added.
            leftButtonLayoutParams.AddRule(LayoutRules.LeftOf, sectionName.Id);

            // The switch and the spinner share one layout-params object, so they take exactly the
            // same position; only the visibility bindings keep them from overlapping on screen.
            Switch leftButton = new Switch(context)
            {
                LayoutParameters = leftButtonLayoutParams
            };

            MvxSpinner leftSpinner = new MvxSpinner(context, null)
            {
                LayoutParameters = leftButtonLayoutParams
            };

            // The right slot uses its own params with RightOf, mirroring the left slot around the
            // same label.
            var rightButtonLayoutParams = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
            rightButtonLayoutParams.AddRule(LayoutRules.RightOf, sectionName.Id);

            Switch rightButton = new Switch(context)
            {
                LayoutParameters = rightButtonLayoutParams
            };

            MvxSpinner rightSpinner = new MvxSpinner(context, null)
            {
                LayoutParameters = rightButtonLayoutParams
            };

            // All five views are added immediately, but none of them shows view model data until
            // the delayed bindings are applied.
            AddView(leftButton);
            AddView(leftSpinner);
            AddView(sectionName);
            AddView(rightSpinner);
            AddView(rightButton);

            // DelayBind queues this block until the binding context has a DataContext, for example
            // when a list layout hands this row its item view model.
            this.DelayBind(() =>
            {
                //General Setting Button
                var set = this.CreateBindingSet<HISettingControl, HISettingItemViewModel>();
                // The Click target runs LeftButtonSelectCommand on each tap, in addition to the
                // checked-state binding below.
                set.Bind(leftButton).For("Click").To(vm => vm.LeftButtonSelectCommand);

                //General Off/On Button
                set.Bind(leftButton).For(v => v.Enabled).To(vm => vm.LeftButtonEnabled);
                // With no For, the binding targets the switch's default property, its checked
                // state, tying it to LeftButtonSelected.
                set.Bind(leftButton).To(vm => vm.LeftButtonSelected);
                // The inverted converter makes visibility the opposite of HasOptionsLeft: when
                // HasOptionsLeft is true the switch is hidden and the spinner bound below is
                // shown.
                set.Bind(leftButton).For(v => v.Visibility).To(vm => vm.HasOptionsLeft).WithConversion<MvxInvertedVisibilityValueConverter>();

                //Left MvxSpinner
                set.Bind(leftSpinner).For("Visible").To(vm => vm.HasOptionsLeft);
                // ItemsSource supplies the choices, and SelectedItem tracks LeftSideValue, so the
                // selected entry must be one of LeftSideValues to be shown as selected.
                set.Bind(leftSpinner).For(v => v.ItemsSource).To(vm => vm.LeftSideValues);
                set.Bind(leftSpinner).For(v => v.SelectedItem).To(vm => vm.LeftSideValue);
                // HandleItemSelected runs LeftSpinnerSelectCommand whenever the spinner reports a
                // selection.
                set.Bind(leftSpinner).For(v => v.HandleItemSelected).To(vm => vm.LeftSpinnerSelectCommand);

                //Name
                set.Bind(sectionName).To(vm => vm.Name);

                //Right MvxSpinner
                set.Bind(rightSpinner).For("Visible").To(vm => vm.HasOptionsRight);
                // The right spinner repeats the left spinner's pattern, but against the Right*
                // properties.
                set.Bind(rightSpinner).For(v => v.ItemsSource).To(vm => vm.RightSideValues);
                set.Bind(rightSpinner).For(v => v.SelectedItem).To(vm => vm.RightSideValue);
                set.Bind(rightSpinner).For(v => v.HandleItemSelected).To(vm => vm.RightSpinnerSelectCommand);

                //General Off/On Button
                set.Bind(rightButton).For("Click").To(vm => vm.RightButtonSelectCommand);
                // Enabled and the checked state are bound separately, so the switch can show as on
                // while not being tappable.
                set.Bind(rightButton).For(v => v.Enabled).To(vm => vm.RightButtonEnabled);
                set.Bind(rightButton).To(vm => vm.RightButtonSelected);
                // As on the left, HasOptionsRight being true hides this switch and shows the right
                // spinner.
                set.Bind(rightButton).For(v => v.Visibility).To(vm => vm.HasOptionsRight).WithConversion<MvxInvertedVisibilityValueConverter>();
                // Apply creates every binding registered on the set; none of them takes effect
                // before this call.
                set.Apply();
            });
        }
    }
}
