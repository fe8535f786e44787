/*
 * Builds the read-only "Values in HI" page, which shows TestPage5ViewModel state as text. For left
 * and right it shows RFT, RFU, cloud RFT, CRC, FWV and HIID, and once for the page it shows the
 * global RFU and LA flags, consent status and origin, and RFU certificate and package validity.
 * Every label is looked up once in OnCreateView and bound from the ViewModel. The fragment handles
 * no events itself.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.AppCompat.App;
using Gandalf.Droid.Areas.TestPage;
using Gandalf.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.Presenters.Attributes;

namespace Gandalf.Droid.Areas.TestPage
{
    /// <summary>
    /// Fixes the Java-side class name, so Android can find and recreate this fragment by that name.
    /// </summary>
    [Register("gandalf.droid.areas.testpage.TestPage5Fragment")]
    public class TestPage5Fragment : MvxFragment<TestPage5ViewModel>
    {

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The base result is discarded. The view returned comes from BindingInflate, which
            // inflates through MvvmCross so the layout's bindings attach to this fragment's
            // binding context.
            base.OnCreateView(inflater, container, savedInstanceState);

            // A null root inflates the layout without attaching it to container; the fragment
            // manager adds the returned view.
            var view = this.BindingInflate(Resource.Layout.fragment_test_page_5, null);
            
            var _titleLabel = view.FindViewById<TextView>(Resource.Id.toolbar_title);
            // The title is fixed text set in code, not bound, so it never follows the ViewModel.
            _titleLabel.Text = "Values in HI";

            var _leftRftLabel   = view.FindViewById<TextView>(Resource.Id.label_left_rft_value);
            var _rightRftLabel  = view.FindViewById<TextView>(Resource.Id.label_right_rft_value);
            
            var _leftRfuLabel   = view.FindViewById<TextView>(Resource.Id.label_left_rfu_value);
            var _rightRfuLabel  = view.FindViewById<TextView>(Resource.Id.label_right_rfu_value);
            
            var _leftHiRftLabel = view.FindViewById<TextView>(Resource.Id.label_left_cloud_rft_value);
            var _rightHiRftLabel = view.FindViewById<TextView>(Resource.Id.label_right_cloud_rft_value);

            var _rfuEnabledLabel = view.FindViewById<TextView>(Resource.Id.label_rfu_enabled_value);
            var _isLaEnabledForPatientLabel = view.FindViewById<TextView>(Resource.Id.label_is_la_enabled_value);

            var _consentStatusLabel = view.FindViewById<TextView>(Resource.Id.label_consent_status_value);
            var _consentOriginLabel = view.FindViewById<TextView>(Resource.Id.label_consent_origin_value);

            var _leftCRC = view.FindViewById<TextView>(Resource.Id.label_left_crc_value);
            var _rightCRC = view.FindViewById<TextView>(Resource.Id.label_right_crc_value);

            var _rfuCertValidLabel = view.FindViewById<TextView>(Resource.Id.rfu_cert_valid_value);
            var _rfuPackageValidLabel = view.FindViewById<TextView>(Resource.Id.rfu_package_valid_value);

            var _leftFwv = view.FindViewById<TextView>(Resource.Id.label_left_fwv_value);
            var _rightFwv = view.FindViewById<TextView>(Resource.Id.label_right_fwv_value);

            var _leftHIID  = view.FindViewById<TextView>(Resource.Id.label_left_HIID);
            var _rightHIID = view.FindViewById<TextView>(Resource.Id.label_right_HIID);
            
            // Bindings declared on the set stay inactive until Apply runs at the end.
            var set = this.CreateBindingSet<TestPage5Fragment, TestPage5ViewModel>();


            // Without For, each binding targets the TextView's default property, its Text, so flag
            // values appear in their string form.
            set.Bind(_leftRftLabel).To(vm => vm.IsLeftHIRftEnabled);
            set.Bind(_rightRftLabel).To(vm => vm.IsRightHIRftEnabled);
            
            set.Bind(_leftRfuLabel).To(vm => vm.IsLeftHIRfuEnabled);
            set.Bind(_rightRfuLabel).To(vm => vm.IsRightHIRfuEnabled);
            
            set.Bind(_leftHiRftLabel).To(vm => vm.LeftHiCloudRftValue);
            set.Bind(_rightHiRftLabel).To(vm => vm.RightHiCloudRftValue);

            // For(v => v.Text) names the same target the other bindings get by default; it only
            // makes it explicit.
            set.Bind(_rfuEnabledLabel).For(v => v.Text).To(vm => vm.IsRfuEnabledGlobally);
            set.Bind(_isLaEnabledForPatientLabel).To(vm => vm.IsLAEnabledForPatientHis);

            set.Bind(_consentStatusLabel).To(vm => vm.ConsentStatus);
            set.Bind(_consentOriginLabel).To(vm => vm.ConsentOrigin);

            set.Bind(_leftCRC).To(vm => vm.CRC_Left);
            set.Bind(_rightCRC).To(vm => vm.CRC_Right);

            set.Bind(_rfuCertValidLabel).To(vm => vm.RFUCertValid);
            set.Bind(_rfuPackageValidLabel).To(vm => vm.RFUPackageValid);

            set.Bind(_leftFwv).To(vm => vm.FWVLeft);
            set.Bind(_rightFwv).To(vm => vm.FWVRight);

            set.Bind(_leftHIID).To(vm => vm.LeftHIID);
            set.Bind(_rightHIID).To(vm => vm.RightHIID);

            // Activates every binding above and pushes the current ViewModel values into the
            // labels; later property changes update them.
            set.Apply();

            return view;
        }
    }
}
