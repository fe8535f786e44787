/*
 * Inflates the third test page, sets its label texts in code and binds four switches and three
 * buttons to TestPage3ViewModel. Every switch follows one pattern: a tap runs a command, Enabled
 * follows an *Allowed flag, and the checked state is bound one-way from a view model property.
 * Because of the one-way binding, a tap reaches the view model only through the command, and the
 * switch's checked state shows whatever the view model reports back. The buttons only run
 * commands.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views.Fragments;
using Gandalf.ViewModels;

namespace Gandalf.Droid.Areas.TestPage
{
    [Register("gandalf.droid.areas.testpage.TestPage3Fragment")]
    public class TestPage3Fragment : MvxFragment<TestPage3ViewModel>
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // The layout is inflated with binding support and no parent; every view below is
            // looked up by id in this inflated view.
            var view = this.BindingInflate(Resource.Layout.test_page_three_fragment, null);

            //Views
            var settingsListTitleLabel = view.FindViewById<TextView>(Resource.Id.test_page_three_settings_list_title);

            var entryFlowCompletedLabelTextView = view.FindViewById<TextView>(Resource.Id.test_page_three_entry_flow_completed_label);
            // The full Android.Widget.Switch name is written out here because no alias is imported
            // in this file.
            var entryFlowCompletedSwitch = view.FindViewById<Android.Widget.Switch>(Resource.Id.test_page_three_entry_flow_completed_switch);

            var nudingAccelaratedModelLabelTextView = view.FindViewById<TextView>(Resource.Id.test_page_three_nuding_accelerated_mode_label);
            var nudingAccelaratedModelSwitch = view.FindViewById<Android.Widget.Switch>(Resource.Id.test_page_three_nuding_accelerated_mode_switch);

            var restartIntroScreenModeLabelTextView = view.FindViewById<TextView>(Resource.Id.test_page_three_restart_intro_screen_label);
            var restartIntroScreenModeSwitch = view.FindViewById<Android.Widget.Switch>(Resource.Id.test_page_three_restart_intro_screen_switch);

            var nudgingInDemoModeLabelTextView = view.FindViewById<TextView>(Resource.Id.test_page_three_nuding_in_demo_mode_label);
            var nudgingInDemoModeSwitch = view.FindViewById<Android.Widget.Switch>(Resource.Id.test_page_three_nuding_in_demo_mode_switch);

            // These two buttons and the one below have no labels set in code; they only get click
            // commands bound.
            var entryFlowForceLaunchButton = view.FindViewById<Button>(Resource.Id.test_page_three_entry_flow_force_trigger_button);
            var consentForceLaunchButton = view.FindViewById<Button>(Resource.Id.test_page_three_consent_force_trigger_button);

            var entryFlowLuanchButton = view.FindViewById<Button>(Resource.Id.test_page_three_entry_flow_launch_button);

            //Bindings
            settingsListTitleLabel.Text = "Settings";

            // The label texts are fixed strings set once, not bound to the view model.
            entryFlowCompletedLabelTextView.Text = "Entry Flow Completed";
            nudingAccelaratedModelLabelTextView.Text = "Nudging accelerated mode";
            restartIntroScreenModeLabelTextView.Text = "Restart Intro screens for test";
            nudgingInDemoModeLabelTextView.Text = "Nudging in demo mode";

            var set = this.CreateBindingSet<TestPage3Fragment, TestPage3ViewModel>();
            // Tapping runs the command; since the checked binding below is OneWay, the switch's
            // own toggle is not written back to EntryFlowCompleted.
            set.Bind(entryFlowCompletedSwitch).For("Click").To(vm => vm.OnEntryFlowCompletedToggleCommand);
            // When EntryFlowCompletedToggleAllowed is false, the switch is disabled and cannot be
            // tapped.
            set.Bind(entryFlowCompletedSwitch).For(ctrl => ctrl.Enabled).To(vm => vm.EntryFlowCompletedToggleAllowed);
            // OneWay updates the switch whenever EntryFlowCompleted changes, and never updates
            // that property from the switch.
            set.Bind(entryFlowCompletedSwitch).To(vm => vm.EntryFlowCompleted).OneWay();

            // This switch repeats the same command, Enabled and one-way checked pattern for the
            // accelerated-mode properties.
            set.Bind(nudingAccelaratedModelSwitch).For("Click").To(vm => vm.OnNudgingAccelaratedModeToggleCommand);
            set.Bind(nudingAccelaratedModelSwitch).For(ctrl => ctrl.Enabled).To(vm => vm.NudgingAcceleratedModeAllowed);
            set.Bind(nudingAccelaratedModelSwitch).To(vm => vm.NudgingAcceleratedMode).OneWay();

            // This switch follows the same pattern for restarting the intro screens.
            set.Bind(restartIntroScreenModeSwitch).For("Click").To(vm => vm.OnRestartIntroScreenForTestToggleCommand);
            set.Bind(restartIntroScreenModeSwitch).For(ctrl => ctrl.Enabled).To(vm => vm.RestartIntroScreenModeAllowed);
            set.Bind(restartIntroScreenModeSwitch).To(vm => vm.RestartIntroScreenMode).OneWay();

            // This switch follows the same pattern for demo-mode nudging.
            set.Bind(nudgingInDemoModeSwitch).For("Click").To(vm => vm.OnNudgingInDemoModeToggleCommand);
            set.Bind(nudgingInDemoModeSwitch).For(ctrl => ctrl.Enabled).To(vm => vm.NudgingInDemoModeAllowed);
            set.Bind(nudgingInDemoModeSwitch).To(vm => vm.NudgingInDemoMode).OneWay();

            set.Bind(entryFlowForceLaunchButton).For("Click").To(vm => vm.OnEntryFlowForceLaunchCommand);
            set.Bind(consentForceLaunchButton).For("Click").To(vm => vm.OnConsentForceLaunchCommand);
            // BindClick() names the same click target as the "Click" string used above, written in
            // the fluent form.
            set.Bind(entryFlowLuanchButton).For(v => v.BindClick()).To(vm => vm.OnEntryFlowLaunchCommand);
            // Apply attaches every binding in the set at once.
            set.Apply();

            return view;
        }
    }
}
