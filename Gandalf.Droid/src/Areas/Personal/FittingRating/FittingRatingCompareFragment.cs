/*
 * Shows a three-way comparison question: a question text above three choice rows, each with a text
 * and an icon. The rows are bound, top to bottom, to the view model's worse, same and better
 * choices. For every row, one binding set supplies the text, font style, icon name, icon tint and
 * UI test identifiers, and tapping anywhere on the row runs that choice's click command. All
 * bindings take effect together when the set is applied at the end of view creation.
 */
using Android.Animation;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Gandalf.Core.Extensions;
using Gandalf.Droid.Areas.Personal.FittingRating;
using Gandalf.Droid.Cross.Bindings;
using Gandalf.Droid.Cross.ValueConverters;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.Base;
using Gandalf.Droid.Shared.Fragments;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.ViewModels.FittingRating;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Platforms.Android.Views.Fragments;

namespace Gandalf.Droid.Areas.Personal.FittingRating
{
    /// <summary>
    /// Presented by the parent fitting-rating view model into the fitting-rating content frame, and
    /// registered with Java under the type's simple name.
    /// </summary>
    [MvxFragmentPresentation(typeof(FittingRatingParentViewModel), Resource.Id.fittingRatingContentFrame)]
    [Register(nameof(FittingRatingCompareFragment))]
    public class FittingRatingCompareFragment : MvxFragment<FittingRatingCompareViewModel>
    {
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Transitions are set up when the fragment is created, before its view exists.
            FragmentTransitions.Setup(this);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The base view is ignored. The layout is inflated with attachToRoot false because the
            // fragment manager adds the returned view to the container.
            base.OnCreateView(inflater, container, savedInstanceState);

            return inflater.Inflate(Resource.Layout.FittingRatingCompareLayout, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            (view as ViewGroup).TransitionGroup = true;

            // Choice 1
            var choice1Layout = view.FindViewById(Resource.Id.layoutChoice1);
            // All three choice layouts reuse the same child ids, so each lookup goes through its
            // own choice layout rather than the root view; searching the root would find the first
            // row's views every time.
            var choice1Text = choice1Layout.FindViewById<TextView>(Resource.Id.territoryText);
            var choice1Icon = choice1Layout.FindViewById<ImageView>(Resource.Id.territoryIcon);
            
            // The whole row is the click target, not just the text or the icon.
            var choice1RowView = choice1Layout.FindViewById(Resource.Id.layoutChoiceRow);

            // Choice 2
            var choice2Layout = view.FindViewById(Resource.Id.layoutChoice2);
            var choice2Text = choice2Layout.FindViewById<TextView>(Resource.Id.territoryText);
            var choice2Icon = choice2Layout.FindViewById<ImageView>(Resource.Id.territoryIcon);
            
            var choice2RowView = choice2Layout.FindViewById(Resource.Id.layoutChoiceRow);

            // Choice 3
            var choice3Layout = view.FindViewById(Resource.Id.layoutChoice3);
            var choice3Text = choice3Layout.FindViewById<TextView>(Resource.Id.territoryText);
            var choice3Icon = choice3Layout.FindViewById<ImageView>(Resource.Id.territoryIcon);

            var choice3RowView = choice3Layout.FindViewById(Resource.Id.layoutChoiceRow);

            var textQuestion = view.FindViewById<TextView>(Resource.Id.textQuestion);
            var headerView = view.FindViewById<TextView>(Resource.Id.textInstruction);
            
            // The instruction text is hidden on this screen, which leaves the question text as the
            // only prompt.
            headerView.Visibility = ViewStates.Gone;

            var set = this.CreateBindingSet<FittingRatingCompareFragment, FittingRatingCompareViewModel>();

            // The first row shows WorseChoice: its text, test id, font style, icon, icon test id,
            // tint and click command all come from that choice.
            set.Bind(choice1Text)
                .To(vm => vm.WorseChoice.Label.Text.Text);
            // BindTestIdentifier attaches the choice's UITestID to the view, so each row's text
            // and icon can be told apart in UI tests.
            set.Bind(choice1Text).For(v => v.BindTestIdentifier()).To(vm => vm.WorseChoice.Label.Text.UITestID);
            set.Bind(choice1Text).For("FontStyle")
                .To(vm => vm.WorseChoice.Label.FontStyle);
            // "ImageSrc" and "Tint" are named binding targets: IconName selects the image and
            // CurrentColor colours it.
            set.Bind(choice1Icon)
                .For("ImageSrc")
                .To(vm => vm.WorseChoice.Icon.IconName);
            set.Bind(choice1Icon).For(v => v.BindTestIdentifier()).To(vm => vm.WorseChoice.Icon.UITestID);
            set.Bind(choice1Icon).For("Tint")
                .To(vm => vm.WorseChoice.Icon.CurrentColor);
            // The Click binding runs WorseChoice.ClickCommand whenever the row is tapped.
            set.Bind(choice1RowView)
                .For("Click")
                .To(vm => vm.WorseChoice.ClickCommand);
            
            // Choice 2
            set.Bind(choice2Text)
                .To(vm => vm.SameChoice.Label.Text.Text);
            // The middle row mirrors the first but reads everything from SameChoice.
            set.Bind(choice2Text).For(v => v.BindTestIdentifier()).To(vm => vm.SameChoice.Label.Text.UITestID);
            set.Bind(choice2Text).For("FontStyle")
                .To(vm => vm.SameChoice.Label.FontStyle);
            set.Bind(choice2Icon)
                .For("ImageSrc")
                .To(vm => vm.SameChoice.Icon.IconName);
            set.Bind(choice2Icon).For(v => v.BindTestIdentifier()).To(vm => vm.SameChoice.Icon.UITestID);
            set.Bind(choice2Icon).For("Tint")
                .To(vm => vm.SameChoice.Icon.CurrentColor);
            set.Bind(choice2RowView)
                .For("Click")
                .To(vm => vm.SameChoice.ClickCommand);

            // Choice 3
            set.Bind(choice3Text)
                .To(vm => vm.BetterChoice.Label.Text.Text);
            // The third row reads everything from BetterChoice.
            set.Bind(choice3Text).For(v => v.BindTestIdentifier()).To(vm => vm.BetterChoice.Label.Text.UITestID);
            set.Bind(choice3Text).For("FontStyle")
                .To(vm => vm.BetterChoice.Label.FontStyle);
            set.Bind(choice3Icon)
                .For("ImageSrc")
                .To(vm => vm.BetterChoice.Icon.IconName);
            set.Bind(choice3Icon).For(v => v.BindTestIdentifier()).To(vm => vm.BetterChoice.Icon.UITestID);
            set.Bind(choice3Icon).For("Tint")
                .To(vm => vm.BetterChoice.Icon.CurrentColor);
            set.Bind(choice3RowView)
                .For("Click")
                .To(vm => vm.BetterChoice.ClickCommand);

            // The question is bound the same way as the choice labels, with its text, test id and
            // font style.
            set.Bind(textQuestion)
                .To(vm => vm.QuestionText.Text.Text);
            
            set.Bind(textQuestion).For(v => v.BindTestIdentifier()).To(vm => vm.QuestionText.Text.UITestID);
            set.Bind(textQuestion).For("FontStyle")
                .To(vm => vm.QuestionText.FontStyle);

            // No binding is active until Apply runs, so it has to come after every Bind call.
            set.Apply();
        }
    }
}
