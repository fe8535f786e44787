/*
 * Hosts the "Tele Audiology" page. There, buttons and a switch run TestPage6ViewModel commands,
 * and four edit boxes are two-way bound to CallerName, OpenTokApiKey, OpenTokSessionId and
 * OpenTokTokenId. The edit boxes are also kept in fields, because the fragment listens to their
 * AfterTextChanged events while resumed and asks the ViewModel to store the field values on every
 * edit. Handlers are attached in OnResume and detached in OnPause, so they run only while the page
 * is in the foreground.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using Gandalf.Droid.Areas.TestPage;
using Gandalf.ViewModels;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.Presenters.Attributes;

namespace Gandalf.Droid.Areas.TestPage
{
    [Register("gandalf.droid.areas.testpage.TestPage6Fragment")]
    public class TestPage6Fragment : MvxFragment<TestPage6ViewModel>
    {
        /// <summary>
        /// Assigned in OnCreateView, which runs before OnResume, so the event code in OnResume and
        /// OnPause finds them set.
        /// </summary>
        private EditText _callerNameEditText;
        private EditText _apiKeyEditText;
        private EditText _sessionIdEditText;
        private EditText _tokenIdEditText;
        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = this.BindingInflate(Resource.Layout.fragment_test_page_6, null);

            var _titleLabel = view.FindViewById<TextView>(Resource.Id.toolbar_title);
            _titleLabel.Text = "Tele Audiology";

            var _defaultButton = view.FindViewById<Button>(Resource.Id.default_button);
            var _defaultButton2 = view.FindViewById<Button>(Resource.Id.default_button2);
            var _displayButton = view.FindViewById<Button>(Resource.Id.display_button);
            var _startCallButton = view.FindViewById<Button>(Resource.Id.start_call_button);
            var _createOpenTokConfigButton = view.FindViewById<Button>(Resource.Id.create_opentok_config_button);

            var _laTestSwitch = view.FindViewById<Switch>(Resource.Id.tele_la_test_switch);


            _callerNameEditText = view.FindViewById<EditText>(Resource.Id.caller_name_edittext);
            _apiKeyEditText = view.FindViewById<EditText>(Resource.Id.opentokApiKey);
            _sessionIdEditText = view.FindViewById<EditText>(Resource.Id.opentokSessionId);
            _tokenIdEditText = view.FindViewById<EditText>(Resource.Id.opentokTokenId);

            var set = this.CreateBindingSet<TestPage6Fragment, TestPage6ViewModel>();

            //bindings
            set.Bind(_defaultButton).For("Click").To(vm => vm.OnDefault1);
            // The Click target ties each button to a ViewModel command that runs when it is
            // tapped.
            set.Bind(_defaultButton2).For("Click").To(vm => vm.OnDefault2);
            set.Bind(_displayButton).For("Click").To(vm => vm.OnDisplayInfo);
            set.Bind(_startCallButton).For("Click").To(vm => vm.OnStartCall);
            set.Bind(_createOpenTokConfigButton).For("Click").To(vm => vm.OnCreateOpenTokConfig);

            // TwoWay copies typing into the ViewModel properties and copies ViewModel changes back
            // into the boxes.
            set.Bind(_callerNameEditText).For(t => t.Text).To(vm => vm.CallerName).TwoWay();
            set.Bind(_apiKeyEditText).For(t => t.Text).To(vm => vm.OpenTokApiKey).TwoWay();
            set.Bind(_sessionIdEditText).For(t => t.Text).To(vm => vm.OpenTokSessionId).TwoWay();
            set.Bind(_tokenIdEditText).For(t => t.Text).To(vm => vm.OpenTokTokenId).TwoWay();
            // The switch is bound through its Click event, not its checked state, so the command
            // runs on each tap.
            set.Bind(_laTestSwitch).For("Click").To(vm => vm.OnLATestModeVisible);


            set.Apply();

            return view;
        }


        public override void OnResume()
        {
            base.OnResume();

            // Subscribing here and removing the same handler in OnPause keeps exactly one
            // subscription per resume. Without the removal, each pause and resume cycle would add
            // another, and StoreValuesInTextfields would run once more per edit.
            _callerNameEditText.AfterTextChanged += OnAfterTextChanged;
            _apiKeyEditText.AfterTextChanged += OnAfterTextChanged;
            _sessionIdEditText.AfterTextChanged += OnAfterTextChanged;
            _tokenIdEditText.AfterTextChanged += OnAfterTextChanged;
        }

        public override void OnPause()
        {
            _callerNameEditText.AfterTextChanged -= OnAfterTextChanged;
            _apiKeyEditText.AfterTextChanged -= OnAfterTextChanged;
            _sessionIdEditText.AfterTextChanged -= OnAfterTextChanged;
            _tokenIdEditText.AfterTextChanged -= OnAfterTextChanged;

            base.OnPause();
        }

        /// <summary>
        /// Runs after any change to the four boxes, including text pushed in by the bindings while
        /// resumed, and has the ViewModel store the current field values.
        /// </summary>
        private void OnAfterTextChanged(object sender, Android.Text.AfterTextChangedEventArgs e)
        {
            ViewModel.StoreValuesInTextfields();
        }

    }
}
