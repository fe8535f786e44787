/*
 * Shows the failure-case guide screen. It inflates a layout, paints it with the light theme
 * background, and finds a header, two paragraphs, two numbered bullet points with their detail
 * labels, and a button. Each of these is bound to a property of AshaGuideFailureViewModel, so all
 * text and the button's content come from the view model. The fragment keeps no state of its own.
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
    /// Presents the fragment inside content_frame of the activity that hosts MainViewModel. The
    /// third argument adds it to the back stack, so Back returns to the previous fragment.
    /// </summary>
    [MvxFragmentPresentationAttribute(typeof(MainViewModel), Resource.Id.content_frame, true)]
    [Android.Runtime.Register("gandalf.droid.areas.personal.learning.AshaGuideFailureCaseFragment")]
    public class AshaGuideFailureCaseFragment : BaseSlideInOutFragment<AshaGuideFailureViewModel>
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // Unlike a plain inflate, BindingInflate lets bindings declared in the layout XML
            // attach to this fragment's view model.
            var view = this.BindingInflate(Resource.Layout.fragment_asha_guide_failure_view, null);
            view.SetBackgroundColor(SharedThemeManager.LightTheme.Background.ToDroidColor());

            HeaderControl headerControl = view.FindViewById<HeaderControl>(Resource.Id.help_header);
            ButtonControl openBluetoothSettingsBtn = view.FindViewById<ButtonControl>(Resource.Id.gotoBluetoothSettingsButton);
            LabelControl paragraph1 = view.FindViewById<LabelControl>(Resource.Id.paragraph1);
            LabelControl paragraph2 = view.FindViewById<LabelControl>(Resource.Id.paragraph2);
            LabelControl pointNumberDetail1 = view.FindViewById<LabelControl>(Resource.Id.bulletPoint1);
            LabelControl pointNumberDetail2 = view.FindViewById<LabelControl>(Resource.Id.bulletPoint2);
            LabelControl pointNumber1 = view.FindViewById<LabelControl>(Resource.Id.bulletNumber1);
            LabelControl pointNumber2 = view.FindViewById<LabelControl>(Resource.Id.bulletNumber2);

            // A Bind without For targets the control's default binding property. None of these
            // bindings take effect until Apply runs, so Apply must stay after the last Bind.
            var set = this.CreateBindingSet<AshaGuideFailureCaseFragment, AshaGuideFailureViewModel>();
            set.Bind(headerControl).To(vm => vm.HeaderControl);
            set.Bind(paragraph1).To(vm => vm.Paragraph1);
            set.Bind(paragraph2).To(vm => vm.Paragraph2);
            set.Bind(pointNumberDetail1).To(vm => vm.PointNumber1Detail);
            set.Bind(pointNumberDetail2).To(vm => vm.PointNumber2Detail);
            set.Bind(pointNumber1).To(vm => vm.Number1);
            set.Bind(pointNumber2).To(vm => vm.Number2);
            set.Bind(openBluetoothSettingsBtn).To(vm => vm.GotoBluetoothSettingsButton);
            set.Apply();

            return view;
        }
    }
}
