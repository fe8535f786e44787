/*
 * Shows a full-screen dialog of four text views, each bound to one view-model flag for certificate
 * or package validity on the right or left side. OnCreateView inflates and binds the content,
 * OnCreateDialog builds a no-title dialog, and OnStart stretches its window.
 */
using Android.Views;
using Android.OS;
using Android.Widget;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views.Fragments;

using Gandalf.Droid.Shared.Base;
using Gandalf.ROS.RFU;

namespace Gandalf.Droid.Areas.Personal.RFU.Fragments;

public class CheckRFUDownloadFragment : MvxDialogFragment<CheckRFUDownloadViewModel>
{
    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
        base.OnCreateView(inflater, container, savedInstanceState);

        var view = this.BindingInflate(Resource.Layout.fragment_rfu_fragments_check_rfu_download, container);

        // The lh_ variables hold the views with right_ ids and bind to Right_ properties, while
        // the rh_ variables hold the left_ views.
        var lh_rfu_cert = view.FindViewById<TextView>(Resource.Id.right_rfu_cert_valid);
        var lh_rfu_package_valid = view.FindViewById<TextView>(Resource.Id.right_rfu_package_valid);
        var rh_rfu_cert = view.FindViewById<TextView>(Resource.Id.left_rfu_cert_valid);
        var rh_rfu_package_valid = view.FindViewById<TextView>(Resource.Id.left_rfu_package_valid);

        var bindingSet = this.CreateBindingSet<CheckRFUDownloadFragment, CheckRFUDownloadViewModel>();

        bindingSet.Bind(lh_rfu_cert).To(vm => vm.Right_RFUCertValid);
        bindingSet.Bind(lh_rfu_package_valid).To(vm => vm.Right_RFUPackageValid);
        bindingSet.Bind(rh_rfu_cert).To(vm => vm.Left_RFUCertValid);
        bindingSet.Bind(rh_rfu_package_valid).To(vm => vm.Left_RFUPackageValid);
        // The bindings take effect only after Apply.
        bindingSet.Apply();

        return view;
    }

    public override global::Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
    {
        return new global::Android.App.Dialog(Context, Android.Resource.Style.ThemeBlackNoTitleBar);
    }

    public override void OnStart()
    {
        base.OnStart();
        var dialog = Dialog;
        // Dialog stays null when the fragment is embedded rather than shown as a dialog, so
        // resizing is skipped in that case.
        if (dialog != null)
        {
            var width = ViewGroup.LayoutParams.MatchParent;
            var height = ViewGroup.LayoutParams.MatchParent;
            dialog.Window.SetLayout(width, height);
        }
    }
}
