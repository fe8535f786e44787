/*
 * Shows the success-case guide screen: a header and two paragraphs, inflated from the success
 * layout on the light theme background and bound to AshaGuideSuccessViewModel.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using AndroidX.CardView.Widget;
using MvvmCross;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.ViewModels;
using Gandalf.Droid.Cross.Bindings;
using Gandalf.Droid.Dialogs;
using Gandalf.Droid.Shared.Base;
using Gandalf.Droid.Extensions;
using Gandalf.ViewModels;
using Gandalf.ViewModels.OpenTok;
using Android.Graphics.Drawables;
using Gandalf.Droid.Shared.ViewControls;
using Google.Android.Material.FloatingActionButton;
using Gandalf.ViewModels.Help;

namespace Gandalf.Droid.Areas.Personal.Learning
{
    /// <summary>
    /// Hosted in content_frame of the MainViewModel activity and pushed onto the back stack.
    /// </summary>
    [MvxFragmentPresentationAttribute(typeof(MainViewModel), Resource.Id.content_frame, true)]
    [Android.Runtime.Register("gandalf.droid.areas.personal.learning.AshaGuideSuccessCaseFragment")]
    public class AshaGuideSuccessCaseFragment : BaseSlideInOutFragment<AshaGuideSuccessViewModel> 
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The base call runs for its side effects. The view this method returns is the one
            // inflated on the next line.
            base.OnCreateView(inflater, container, savedInstanceState);
            var view = this.BindingInflate(Resource.Layout.fragment_asha_guide_success_view, null);
            view.SetBackgroundColor(SharedThemeManager.LightTheme.Background.ToDroidColor());

            HeaderControl headerControl = view.FindViewById<HeaderControl>(Resource.Id.help_header);
            LabelControl paragraph1 = view.FindViewById<LabelControl>(Resource.Id.paragraph1);
            LabelControl paragraph2 = view.FindViewById<LabelControl>(Resource.Id.paragraph2);

            // The fragment and view model type arguments let the lambdas below name view model
            // properties in a typed way. Apply must follow every Bind.
            var set = this.CreateBindingSet<AshaGuideSuccessCaseFragment, AshaGuideSuccessViewModel>();
            set.Bind(headerControl).To(vm => vm.HeaderControl);
            set.Bind(paragraph1).To(vm => vm.Paragraph1);
            set.Bind(paragraph2).To(vm => vm.Paragraph2);
            set.Apply();

            return view;
        }
    }
}
