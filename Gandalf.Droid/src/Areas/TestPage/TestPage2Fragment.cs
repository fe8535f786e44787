/*
 * Inflates the second test page, fills a bound linear layout with the view model's ProgramsList
 * using the testpagesprogramcontrol template, and sets two labels in code. It also binds the E2E
 * switch to a command and to a flag on TestPage2ViewModel.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Views.Fragments;
using Gandalf.ViewModels;
using Switch = Android.Widget.Switch;

namespace Gandalf.Droid.Areas.TestPage
{
    [Register("gandalf.droid.areas.testpage.TestPage2Fragment")]
    public class TestPage2Fragment : MvxFragment<TestPage2ViewModel>
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.test_page_two_fragment, null);

            //Programs
            var programListTitleLabel = view.FindViewById<TextView>(Resource.Id.test_page_two_program_list_title);
            var e2eLabelTextView = view.FindViewById<TextView>(Resource.Id.test_page_two_e2e_label);
            var e2eSwitch = view.FindViewById<Switch>(Resource.Id.test_page_two_e2e_switch);

            var programLinearLayout = view.FindViewById<MvxLinearLayout>(Resource.Id.test_page_two_program_linear_layout);
            programLinearLayout.ItemTemplateId = Resource.Layout.testpagesprogramcontrol;
            // Assigning ItemsSource after the template makes the layout build one templated child
            // per program.
            programLinearLayout.ItemsSource = ViewModel.ProgramsList;

            //Bindings
            programListTitleLabel.Text = "Programs";
            // Label texts are set directly in code rather than through bindings, so they do not
            // change with the view model.
            e2eLabelTextView.Text = "E2E";

            // The binding set uses the fragment itself as the target type, with the fragment's
            // ViewModel as the source.
            var set = this.CreateBindingSet<TestPage2Fragment, TestPage2ViewModel>();
            // A tap runs OnE2EProgramSwitchToggleCommand.
            set.Bind(e2eSwitch).For("Click").To(vm => vm.OnE2EProgramSwitchToggleCommand);
            // The checked state is also bound to E2EProgramEnabled with the default mode, so the
            // tap command and the property binding both respond to the switch.
            set.Bind(e2eSwitch).To(vm => vm.E2EProgramEnabled);
            set.Apply();

            return view;
        }
    }
}
