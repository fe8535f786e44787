/*
 * Shows the end-of-session screen of live support. It inflates its layout, finds a chat image, a
 * title and a footer, and binds them to SessionEndedViewModel. The image takes its icon, test
 * identifier and tint from the view model's Image.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Gandalf.Droid.Cross.Bindings;
using Gandalf.Droid.Shared.Base;
using Gandalf.ViewModels.OpenTok;
using Gandalf.Droid.Shared.ViewControls;

using Google.Android.Material.FloatingActionButton;

namespace Gandalf.Droid.Areas.Personal.LiveSupport
{
    /// <summary>
    /// Placed in LiveSupport_FragmentContainer of the activity hosting LiveAssistanceViewModel and
    /// added to the back stack.
    /// </summary>
    [MvxFragmentPresentationAttribute(typeof(LiveAssistanceViewModel), Resource.Id.LiveSupport_FragmentContainer, true)]
    [Android.Runtime.Register("Gandalf.Droid.Areas.Personal.LiveSupport.SessionEndedFragment")]
    public class SessionEndedFragment : BaseSlideInOutFragment<SessionEndedViewModel>
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            var view = this.BindingInflate(Resource.Layout.fragment_session_ended_view, null);
            ImageView chatImage = view.FindViewById<ImageView>(Resource.Id.chat_image);
            LabelControl chatTitle = view.FindViewById<LabelControl>(Resource.Id.chat_status_title);
            FooterControl footerLayout = view.FindViewById<FooterControl>(Resource.Id.footer_layout);
            var set = this.CreateBindingSet<SessionEndedFragment, SessionEndedViewModel>();
            // ImageSrc and Tint are binding targets named by string, so a misspelled name fails
            // only at runtime, not at compile time.
            set.Bind(chatImage).For("ImageSrc").To(vm => vm.Image.IconName);
            set.Bind(chatImage).For(v => v.BindTestIdentifier()).To(vm => vm.Image.UITestID);
            set.Bind(chatImage).For("Tint").To(vm => vm.Image.CurrentColor);
            set.Bind(chatTitle).To(vm => vm.Title);
            set.Bind(footerLayout).To(m => m.FooterViewModel);
            set.Apply();

            return view;
        }
    }
}
