/*
 * Shows the thank-you page of the fitting-rating flow and fades in its description and the host
 * activity's footer buttons. OnViewCreated binds the title, description and check-mark icon to the
 * view model and then starts delayed fade-in animations. The footer buttons are reached only when
 * the fragment is hosted by a FittingRatingActivity whose PageControl has a Footer.
 */
using System.Collections.Generic;
using Android.Animation;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Cross.Bindings;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.ViewModels.FittingRating;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views.Fragments;

namespace Gandalf.Droid.Areas.Personal.FittingRating
{
    [MvxFragmentPresentation(typeof(FittingRatingParentViewModel), Resource.Id.fittingRatingContentFrame, addToBackStack: true)]
    [Android.Runtime.Register(nameof(FittingRatingSuccessFragment))]
    public class FittingRatingSuccessFragment : MvxFragment<FittingRatingThankYouViewModel>
    {
        public override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Uses the same transition setup as the error and upload pages.
            Shared.Fragments.FragmentTransitions.Setup(this);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
                                          Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            return inflater.Inflate(Resource.Layout.FittingRatingSuccessFragment, container, false);
        }

        public override void OnViewCreated(View view, Android.OS.Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // These lookups run on View, the layout returned by OnCreateView, so all three IDs
            // must exist in it.
            var titleTextView = View.FindViewById<TextView>(Resource.Id.thankYouTitle);
            var descriptionTextView = View.FindViewById<TextView>(Resource.Id.descriptionTextfview);
            var checkMarkImage = View.FindViewById<ImageView>(Resource.Id.checkMarkImage);

            var bindingSet = this.CreateBindingSet<FittingRatingSuccessFragment, FittingRatingThankYouViewModel>();

            bindingSet.Bind(titleTextView).To(vm => vm.ThankYouLabel.Text.Text);
            bindingSet.Bind(titleTextView).For(v => v.BindTestIdentifier()).To(vm => vm.ThankYouLabel.Text.UITestID);
            bindingSet.Bind(titleTextView).For("FontStyle").To(vm => vm.ThankYouLabel.FontStyle);

            bindingSet.Bind(descriptionTextView).To(vm => vm.RatingSentText.Text.Text);
            bindingSet.Bind(descriptionTextView).For(v => v.BindTestIdentifier()).To(vm => vm.RatingSentText.Text.UITestID);
            bindingSet.Bind(descriptionTextView).For("FontStyle").To(vm => vm.RatingSentText.FontStyle);
            bindingSet.Bind(checkMarkImage).For("ImageSrc").To(vm => vm.CheckMarkIcon.IconName);
            bindingSet.Bind(checkMarkImage).For(v => v.BindTestIdentifier()).To(vm => vm.CheckMarkIcon.UITestID);
            // The check mark takes NormalColor, unlike the satisfaction choices, which follow
            // CurrentColor.
            bindingSet.Bind(checkMarkImage).For("Tint").To(vm => vm.CheckMarkIcon.NormalColor);

            bindingSet.Apply();

            // Starts after Apply, once the text bindings are in place.
            FadeInViewOnTransitionEnd(descriptionTextView);
        }

        /// <summary>
        /// Fades the given view first and then each footer button. If no buttons are found, only
        /// the text fades.
        /// </summary>
        private void FadeInViewOnTransitionEnd(View textBody)
        {
            StartFadeIn(textBody);
            var footerButtons = GetFooterButtons();
            if (footerButtons == null) return;

            foreach (var button in footerButtons)
            {
                StartFadeIn(button);
            }
        }

        /// <summary>
        /// Returns null rather than an empty list when the activity is not a FittingRatingActivity
        /// or when PageControl or Footer is null. The caller checks for that null.
        /// </summary>
        private List<ButtonControl> GetFooterButtons()
        {
            var activity = Activity as FittingRatingActivity;
            if (activity == null) return null;

            var footer = activity.PageControl?.Footer;
            return footer?.ButtonViews;
        }

        /// <summary>
        /// Alpha is set to 0 at once so the view stays hidden during the delay. It then animates
        /// from 0 to 1, starting after 800 ms and lasting 600 ms, so the view is fully visible 1400
        /// ms after the call.
        /// </summary>
        private void StartFadeIn(View view)
        {
            view.Alpha = 0f;
            ObjectAnimator anim = ObjectAnimator.OfFloat(view, "Alpha", 0f, 1f);
            anim.StartDelay = 800;
            anim.SetDuration(600);
            anim.Start();
        }
    }
}
