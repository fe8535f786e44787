/*
 * Shows the satisfaction question of the fitting-rating flow with sad, neutral and happy choices,
 * and swaps between that body and a progress body while the view model loads. OnCreateView
 * inflates both bodies up front without attaching them and returns an outer layout as the
 * fragment's view. OnViewCreated finds each choice's text, image and click area inside the
 * detached satisfaction body and binds them to the matching view-model choice. The fragment's own
 * ShowProgress property is bound to IsLoading, and each time it is set, one body is removed from
 * the root and the other is added.
 */
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Cross.Bindings;
using Gandalf.ViewModels.FittingRating;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views.Fragments;
using static Android.Views.ViewGroup;

namespace Gandalf.Droid.Areas.Personal.FittingRating
{
    [MvxFragmentPresentation(typeof(FittingRatingParentViewModel), Resource.Id.fittingRatingContentFrame, addToBackStack: true)]
    [Android.Runtime.Register(nameof(FittingRatingSatisfactionFragment))]
    public class FittingRatingSatisfactionFragment : MvxFragment<FittingRatingSatisfactionViewModel>
    {
        /// <summary>
        /// Holds the last value written through ShowProgress.
        /// </summary>
        private bool _showProgress;

        /// <summary>
        /// These detached bodies are kept for the fragment's lifetime, and ToggleProgressVisibility
        /// makes one at a time a child of the root view.
        /// </summary>
        private View _satisfactionRating;
        private View _progress;

        public override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Shared.Fragments.FragmentTransitions.SetupFirst(this);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
                                          Android.OS.Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);
            // The container only supplies layout parameters here; neither body is attached until
            // ToggleProgressVisibility adds it.
            _satisfactionRating = inflater.Inflate(Resource.Layout.FittingRatingSatisfactionBodyLayout, container, false);
            _progress = inflater.Inflate(Resource.Layout.ProgressBodyLayout, container, false);

            // This outer layout becomes View and must be a ViewGroup for the bodies to be added.
            // Neither body is in it at first, so one appears only once ShowProgress is set.
            return inflater.Inflate(Resource.Layout.FittingRatingSatisfactionFragment, container, false);
        }

        public override void OnViewCreated(View view, Android.OS.Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // The lookups run on _satisfactionRating rather than View because that body is not
            // attached yet.
            var sadChoice = _satisfactionRating.FindViewById(Resource.Id.sadChoice);
            var neutralChoice = _satisfactionRating.FindViewById(Resource.Id.neutralChoice);
            var happyChoice = _satisfactionRating.FindViewById(Resource.Id.happyChoice);

            // All three choices use the same child IDs, so each search is scoped to its own choice
            // view to tell them apart.
            var sadChoiceText = sadChoice.FindViewById<TextView>(Resource.Id.satisfactionChoiceText);
            var neutralChoiceText = neutralChoice.FindViewById<TextView>(Resource.Id.satisfactionChoiceText);
            var happyChoiceText = happyChoice.FindViewById<TextView>(Resource.Id.satisfactionChoiceText);

            var sadChoiceImage = sadChoice.FindViewById<ImageView>(Resource.Id.satisfactionChoiceImage);
            var neutralChoiceImage = neutralChoice.FindViewById<ImageView>(Resource.Id.satisfactionChoiceImage);
            var happyChoiceImage = happyChoice.FindViewById<ImageView>(Resource.Id.satisfactionChoiceImage);

            // Clicks are bound to each choice's clickController child rather than to the whole
            // choice view.
            var sadChoiceControl = sadChoice.FindViewById(Resource.Id.clickController);
            var neutralChoiceControl = neutralChoice.FindViewById(Resource.Id.clickController);
            var happyChoiceControl = happyChoice.FindViewById(Resource.Id.clickController);

            var ratingQuestion = _satisfactionRating.FindViewById<TextView>(Resource.Id.ratingQuestionText);
            var ratingTitle = _satisfactionRating.FindViewById<TextView>(Resource.Id.satisfactionRatingTitle);
            var bindingSet = this.CreateBindingSet<FittingRatingSatisfactionFragment, FittingRatingSatisfactionViewModel>();

            //Sad choice binding
            bindingSet.Bind(sadChoiceText).To(vm => vm.SadChoice.Label.Text.Text);
            bindingSet.Bind(sadChoiceText).For(v => v.BindTestIdentifier()).To(vm => vm.SadChoice.Label.Text.UITestID);
            bindingSet.Bind(sadChoiceText).For("FontStyle").To(vm => vm.SadChoice.Label.FontStyle);

            bindingSet.Bind(sadChoiceImage).For("ImageSrc").To(vm => vm.SadChoice.Icon.IconName);
            bindingSet.Bind(sadChoiceImage).For(v => v.BindTestIdentifier()).To(vm => vm.SadChoice.Icon.UITestID);
            // Tint follows the icon's CurrentColor, so when the view model changes that color, the
            // icon is recolored.
            bindingSet.Bind(sadChoiceImage).For("Tint").To(vm => vm.SadChoice.Icon.CurrentColor);
            bindingSet.Bind(sadChoiceControl).For("Click").To(vm => vm.SadChoice.ClickCommand);

            //Neutral choice bindings
            bindingSet.Bind(neutralChoiceText).To(vm => vm.NeutralChoice.Label.Text.Text);
            bindingSet.Bind(neutralChoiceText).For(v => v.BindTestIdentifier()).To(vm => vm.NeutralChoice.Label.Text.UITestID);
            bindingSet.Bind(neutralChoiceText).For("FontStyle").To(vm => vm.NeutralChoice.Label.FontStyle);

            bindingSet.Bind(neutralChoiceImage).For("ImageSrc").To(vm => vm.NeutralChoice.Icon.IconName);
            bindingSet.Bind(neutralChoiceImage).For(v => v.BindTestIdentifier()).To(vm => vm.NeutralChoice.Icon.UITestID);
            bindingSet.Bind(neutralChoiceImage).For("Tint").To(vm => vm.NeutralChoice.Icon.CurrentColor);
            bindingSet.Bind(neutralChoiceControl).For("Click").To(vm => vm.NeutralChoice.ClickCommand);

            //Happy choice binding
            bindingSet.Bind(happyChoiceText).To(vm => vm.HappyChoice.Label.Text.Text);
            bindingSet.Bind(happyChoiceText).For(v => v.BindTestIdentifier()).To(vm => vm.HappyChoice.Label.Text.UITestID);
            bindingSet.Bind(happyChoiceText).For("FontStyle").To(vm => vm.HappyChoice.Label.FontStyle);

            bindingSet.Bind(happyChoiceImage).For("ImageSrc").To(vm => vm.HappyChoice.Icon.IconName);
            bindingSet.Bind(happyChoiceImage).For(v => v.BindTestIdentifier()).To(vm => vm.HappyChoice.Icon.UITestID);
            bindingSet.Bind(happyChoiceImage).For("Tint").To(vm => vm.HappyChoice.Icon.CurrentColor);
            bindingSet.Bind(happyChoiceControl).For("Click").To(vm => vm.HappyChoice.ClickCommand);

            //Rating question and title binding
            bindingSet.Bind(ratingQuestion).To(vm => vm.SatisfiedText.Text.Text);
            bindingSet.Bind(ratingQuestion).For(v => v.BindTestIdentifier()).To(vm => vm.SatisfiedText.Text.UITestID);
            bindingSet.Bind(ratingQuestion).For("FontStyle").To(vm => vm.SatisfiedText.FontStyle);

            bindingSet.Bind(ratingTitle).To(vm => vm.RatingInfoText.Text.Text);
            bindingSet.Bind(ratingTitle).For(v => v.BindTestIdentifier()).To(vm => vm.RatingInfoText.Text.UITestID);
            bindingSet.Bind(ratingTitle).For("FontStyle").To(vm => vm.RatingInfoText.FontStyle);

            // Binds the fragment itself. MvvmCross sets the property named ShowProgress whenever
            // IsLoading changes, and that setter swaps the bodies.
            bindingSet.Bind(this).For(nameof(ShowProgress)).To(vm => vm.IsLoading);
            bindingSet.Apply();
        }

        /// <summary>
        /// When showProgress is true, the satisfaction body is removed and the progress body is
        /// added to fill the root. When it is false, the swap is reversed under a fade.
        /// </summary>
        private void ToggleProgressVisibility(bool showProgress)
        {
            var view = View as ViewGroup;

            if (showProgress)
            {
                view.RemoveView(_satisfactionRating);
                view.AddView(_progress, new FrameLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent));
            }
            else
            {
                // This must come before the remove and add so that the fade animates both changes.
                // The progress branch has no such call, so the spinner appears at once.
                Android.Transitions.TransitionManager.BeginDelayedTransition(view, new Android.Transitions.Fade());
                view.RemoveView(_progress);
                view.AddView(_satisfactionRating, new FrameLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent));
            }
        }

        /// <summary>
        /// The setter calls ToggleProgressVisibility on every write, even when the value has not
        /// changed.
        /// </summary>
        public bool ShowProgress
        {
            get => _showProgress;
            set
            {
                _showProgress = value;
                ToggleProgressVisibility(_showProgress);
            }
        }
    }
}
