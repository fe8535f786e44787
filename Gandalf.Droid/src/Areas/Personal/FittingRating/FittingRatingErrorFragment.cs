/*
 * Shows the error page of the fitting-rating flow in the parent view model's content frame and
 * adds it to the back stack. OnCreate sets up shared fragment transitions and OnCreateView
 * inflates the layout. OnViewCreated then binds the title and description text views to the view
 * model's text, UI test identifier and font style.
 */
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Cross.Bindings;
using Gandalf.ViewModels.FittingRating;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views.Fragments;

namespace Gandalf.Droid.Areas.Personal.FittingRating
{
    [MvxFragmentPresentation(typeof(FittingRatingParentViewModel), Resource.Id.fittingRatingContentFrame, addToBackStack: true)]
    [Android.Runtime.Register(nameof(FittingRatingErrorFragment))]
    public class FittingRatingErrorFragment : MvxFragment<FittingRatingErrorUploadViewModel>
    {
        public override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Transitions are configured in OnCreate, before any view exists. The satisfaction
            // page uses SetupFirst instead of Setup.
            Shared.Fragments.FragmentTransitions.Setup(this);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
                                          Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // attachToRoot is false because the fragment machinery attaches the returned view
            // itself.
            return inflater.Inflate(Resource.Layout.FittingRatingErrorFragment, container, false);
        }

        public override void OnViewCreated(View view, Android.OS.Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // View is the layout returned by OnCreateView, so both IDs must exist in that layout.
            var sorryTextView = View.FindViewById<TextView>(Resource.Id.sadFittingRatingTitle);
            var tryAgainLaterTextView = View.FindViewById<TextView>(Resource.Id.descriptionTextfview);

            var bindingSet = this.CreateBindingSet<FittingRatingErrorFragment, FittingRatingErrorUploadViewModel>();

            bindingSet.Bind(sorryTextView).To(vm => vm.SorryText.Text.Text);
            bindingSet.Bind(sorryTextView).For(v => v.BindTestIdentifier()).To(vm => vm.SorryText.Text.UITestID);
            bindingSet.Bind(sorryTextView).For("FontStyle").To(vm => vm.SorryText.FontStyle);

            bindingSet.Bind(tryAgainLaterTextView).To(vm => vm.TryAgainLaterText.Text.Text);
            bindingSet.Bind(tryAgainLaterTextView).For(v => v.BindTestIdentifier()).To(vm => vm.TryAgainLaterText.Text.UITestID);
            bindingSet.Bind(tryAgainLaterTextView).For("FontStyle").To(vm => vm.TryAgainLaterText.FontStyle);

            // None of the bindings above take effect until Apply runs.
            bindingSet.Apply();
        }
    }
}
