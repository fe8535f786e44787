/*
 * Inflates the fourth test page, binds the PNS handle field to TestPage4ViewModel, and keeps
 * references to two color fields across lifecycle callbacks. For those two fields, a text-change
 * handler is attached in OnResume and detached in OnPause, so it runs only while the fragment is
 * resumed and is attached once per resume. On each change, the handler moves the cursor to the end
 * of the text.
 */
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views.Fragments;
using Gandalf.Droid.Shared.Graphics;
using Gandalf.ViewModels;

namespace Gandalf.Droid.Areas.TestPage
{
    [Register("gandalf.droid.areas.testpage.TestPage4Fragment")]
    public class TestPage4Fragment : MvxFragment<TestPage4ViewModel>
    {
        /// <summary>
        /// These fields are set in OnCreateView and are used later by OnResume and OnPause, so
        /// OnCreateView must run first.
        /// </summary>
        private EditText _customBrandColorEditText;
        private EditText _customBrandAlternateColorEditText;
        private EditText _pnsHandleEditText;
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.test_page_four_fragment, null);

            _customBrandColorEditText = view.FindViewById<EditText>(Resource.Id.testPageFourCustomBrandPrimaryColorEditText);
            _customBrandAlternateColorEditText = view.FindViewById<EditText>(Resource.Id.testPageFourCustomBrandAlternateColorEditText);
            // The PNS handle field is the only one of the three bound to the view model; the two
            // color fields are not bound here.
            _pnsHandleEditText = view.FindViewById<EditText>(Resource.Id.testPageFourPNSHandleButton);
            var set = this.CreateBindingSet<TestPage4Fragment, TestPage4ViewModel>();
            // With no For, the binding targets the EditText's default property, its text, tied to
            // PNSHandle.
            set.Bind(_pnsHandleEditText).To(vm => vm.PNSHandle);
            set.Apply();

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Subscribing in OnResume and unsubscribing in OnPause keeps the handler count at one;
            // subscribing on every resume without the matching removal would run it several times
            // per change.
            _customBrandColorEditText.TextChanged += OnTextChanged;
            _customBrandAlternateColorEditText.TextChanged += OnTextChanged;
        }

        public override void OnPause()
        {
            // The handlers are removed before base.OnPause, mirroring the order in which OnResume
            // added them after base.OnResume.
            _customBrandColorEditText.TextChanged -= OnTextChanged;
            _customBrandAlternateColorEditText.TextChanged -= OnTextChanged;
            base.OnPause();
        }

        /// <summary>
        /// The handler places the caret after the last character; for example, with text "abc",
        /// Length() is 3 and SetSelection(3) puts the cursor at the end.
        /// </summary>
        private void OnTextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            (sender as EditText).SetSelection((sender as EditText).Length());
        }
   }
}
