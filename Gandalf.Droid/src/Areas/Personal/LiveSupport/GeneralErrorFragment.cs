/*
 * Shows the live assistance error screen as a slide-in fragment inside the LiveAssistanceViewModel
 * host and added to the back stack. It binds the title, two body texts, an image (source, tint,
 * test id) and a footer to GeneralErrorViewModel.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Cross.Bindings;
using Gandalf.ViewModels.OpenTok;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Gandalf.Droid.Shared.Base;
using Gandalf.Droid.Shared.ViewControls;

namespace Gandalf.Droid.Areas.Personal.LiveSupport
{
    [MvxFragmentPresentation(typeof(LiveAssistanceViewModel), Resource.Id.nav_tofro_oobstatusview, true)]
    [Register("Gandalf.Droid.Areas.Personal.LiveSupport.GeneralErrorFragment")]
    public class GeneralErrorFragment : BaseSlideInOutFragment<GeneralErrorViewModel>
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // The view is inflated with no parent, so the returned view is not attached to the
            // container here.
            var view = this.BindingInflate(Resource.Layout.activity_liveassistanceerror, null);

            var infoView = view.FindViewById<ImageView>(Resource.Id.errorView_img);
            var titleView = view.FindViewById<LabelControl>(Resource.Id.tv_error_message_title);
            var infoMessageView = view.FindViewById<LabelControl>(Resource.Id.tv_error_message);
            var infoMessageView2 = view.FindViewById<LabelControl>(Resource.Id.tv_error_message2);
            var footerView = view.FindViewById<FooterControl>(Resource.Id.errorFooterControl);
            
            var set = this.CreateBindingSet<GeneralErrorFragment, GeneralErrorViewModel>();

            set.Bind(titleView).To(vm => vm.Title);
            set.Bind(infoMessageView).To(vm => vm.ErrorGeneralBody);
            set.Bind(infoMessageView2).To(vm => vm.ErrorGeneralBody2);

            // ImageSrc and Tint are custom binding targets that take the icon name and the colour
            // from the view model's Image.
            set.Bind(infoView).For("ImageSrc").To(vm => vm.Image.IconName);
            set.Bind(infoView).For(v => v.BindTestIdentifier()).To(vm => vm.Image.UITestID);
            set.Bind(infoView).For("Tint").To(vm => vm.Image.CurrentColor);
            set.Bind(footerView).To(m => m.FooterViewModel);

            // Bindings only take effect once Apply runs, so every Bind call must come before it.
            set.Apply();
            // Reads the Image property only to run its getter; the value is discarded.
            _ = ViewModel.Image;

            return view;
        }
    }
}
