/*
 * Shows the uploading page of the fitting-rating flow in the parent view model's content frame and
 * adds it to the back stack. It only sets up shared transitions and inflates its layout, with no
 * bindings made in code.
 */
using Android.Views;
using Gandalf.ViewModels.FittingRating;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views.Fragments;

namespace Gandalf.Droid.Areas.Personal.FittingRating
{
    [MvxFragmentPresentation(typeof(FittingRatingParentViewModel), Resource.Id.fittingRatingContentFrame, addToBackStack: true)]
    [Android.Runtime.Register(nameof(FittingRatingUploadFragment))]
    public class FittingRatingUploadFragment : MvxFragment<FittingRatingUploadingViewModel>
    {
        public override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Uses the same transition setup as the error and success pages; only the satisfaction
            // page uses SetupFirst.
            Shared.Fragments.FragmentTransitions.Setup(this);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // attachToRoot is false because the fragment machinery attaches the returned view.
            return inflater.Inflate(Resource.Layout.FittingRatingUploadFragment, container, false);
        }
    }
}
