/*
 * Builds a scrolling settings page with two stacked groups of controls, one per side, and ties
 * them to the view model's RightSection and LeftSection. CreateControls appends a scroll view that
 * wraps a ConstraintLayout, and CreateSection fills each TapControlSection's properties as its
 * views are enumerated. Those properties stay null until the sequence is enumerated, and
 * SetupConstraints and Bind both read them. ContentConstraints picks each group's vertical anchor
 * from the Active flags, and ConstrainSection chains its items with the spinner laid over them.
 * Visibility is handled apart from layout by TapControlSection.SetVisibility, called from
 * OnViewCreated and from setter-only properties fed by the ShowSpinner bindings.
 */
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using Gandalf.Droid.Areas.Base;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.TapControl.Page;
using Gandalf.ViewModels;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace Gandalf.Droid.Areas.TapControl.Page
{
    /// <summary>
    /// Each ear gets one section of header, phone-call setting, divider, program setting and
    /// spinner; only sections marked active get constraints.
    /// </summary>
    [MvxFragmentPresentation(typeof(DefaultRootViewModel), Resource.Id.default_root_container, false)]
    public class TapControlFragment : BaseStandardFragment<TapControlFragment, TapControlViewModel>
    {
        /// <summary>
        /// Both holders are created with the fragment, so the spinner setters and OnViewCreated can
        /// reach them; their view properties are filled later by CreateSection.
        /// </summary>
        private readonly TapControlSection _rightSection = new();
        private readonly TapControlSection _leftSection = new();

        /// <summary>
        /// Kept as fields so ScrollViewConstraints and ContentConstraints can use their generated
        /// ids after creation.
        /// </summary>
        private ScrollView _scrollView;
        private ConstraintLayout _contentView;

        /// <summary>
        /// Setter-only targets for the ShowSpinner bindings; the bound value is ignored and
        /// visibility is recomputed from the whole section model.
        /// </summary>
        public bool RightSpinnerUpdate { set => _rightSection.SetVisibility(ViewModel.RightSection); }
        public bool LeftSpinnerUpdate { set => _leftSection.SetVisibility(ViewModel.LeftSection); }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Applies visibility once the views exist, in case no binding update has fired yet.
            _rightSection.SetVisibility(ViewModel.RightSection);
            _leftSection.SetVisibility(ViewModel.LeftSection);
        }

        protected override IEnumerable<View> CreateControls(Android.Content.Context context)
        {
            // The scroll view goes after the base controls and is later hung below _navigationBar,
            // which it expects the base set to hold.
            return base.CreateControls(context).Append(CreateScrollView(context));
        }

        private View CreateScrollView(Android.Content.Context context)
        {
            // A 0 by 0 size is a placeholder; the real size comes from the four edge connections
            // in ScrollViewConstraints.
            _scrollView = new ScrollView(context)
            {
                Id = View.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, 0),
            };

            // Full width but wrapped height, so the content can grow taller than the scroll view
            // and scroll inside it.
            _contentView = new ConstraintLayout(context)
            {
                Id = View.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent),
            };

            // Both sections' controls are created up front whatever their active state, so the
            // bindings always have targets.
            var contentControls =
                Enumerable.Empty<View>()
                    .Concat(CreateSection(context, _rightSection))
                    .Concat(CreateSection(context, _leftSection));
            
            // Adding the lazy sequence here is what runs CreateSection, in right-then-left order,
            // and that sets the holder properties.
            _contentView.AddSubviews(contentControls);
            _scrollView.AddView(_contentView);

            return _scrollView;
        }

        private IEnumerable<View> CreateSection(Android.Content.Context context, TapControlSection section)
        {
            // Each property is assigned only when the iterator reaches its step, so a partly
            // enumerated sequence leaves the later properties null; the yield order is also the
            // order the views are added.
            yield return section.Header = LabelControl.CreateDefault(context);
            yield return section.PhoneCalls = SettingsItemControl.CreateDefault(context);
            yield return section.Divider = StandardDividerControl.CreateDefault(context);
            yield return section.ChangeProgram = SettingsItemControl.CreateDefault(context);
            yield return section.Spinner = SpinnerControl.CreateDefault(context);
        }

        protected override void SetupConstraints(ConstraintSet constraintSet)
        {
            base.SetupConstraints(constraintSet);

            // Only the scroll view is placed in the fragment-level set; the sections' views belong
            // to _contentView and get their own constraints through the content layout's
            // SetupConstraints extension.
            ScrollViewConstraints(constraintSet);

            _contentView.SetupConstraints(ContentConstraints);
        }

        private void ScrollViewConstraints(ConstraintSet constraintSet)
        {
            constraintSet.Connect(_scrollView.Id, ConstraintSet.Top, _navigationBar.Id, ConstraintSet.Bottom);
            constraintSet.Connect(_scrollView.Id, ConstraintSet.Bottom, ConstraintSet.ParentId, ConstraintSet.Bottom);
            constraintSet.Connect(_scrollView.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            // Only the end edge has a margin (21.5), so the content sits flush on the start side
            // and is inset on the end side.
            constraintSet.Connect(_scrollView.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End,
                Context.GetPxValue(21.5f));

        }
        /// <summary>
        /// Stacks the sections from the top; when the right section is active the left one hangs
        /// 37.5 dp below its program item, otherwise the left one starts 16 dp from the top.
        /// </summary>
        private void ContentConstraints(ConstraintSet constraintSet)
        {
            var topAnchor = _contentView.Id;
            var topAnchorSide = ConstraintSet.Top;
            var topMargin = Context.GetPxValue(16);

            // Example: with both sides active, the right header sits 16 below the content top and
            // the left header 37.5 below the right program item. With only the left active, the
            // left header takes the 16 top slot. With neither active, no child constraints are
            // set.
            if (ViewModel.RightSection.Active)
            {
                ConstrainSection(ViewModel.RightSection, _rightSection, constraintSet, topAnchor, topAnchorSide, topMargin);

                // The left section anchors to the right program item whatever that item's
                // visibility, not to the last visible item.
                topAnchor = _rightSection.ChangeProgram.Id;
                topAnchorSide = ConstraintSet.Bottom;
                topMargin = Context.GetPxValue(37.5f);
            }

            if (ViewModel.LeftSection.Active)
            {
                ConstrainSection(ViewModel.LeftSection, _leftSection, constraintSet, topAnchor, topAnchorSide, topMargin);
            }
        }

        private void ConstrainSection(TapControlSectionModel sectionModel, TapControlSection section, ConstraintSet constraintSet, int topAnchor, int topAnchorSide, int topMargin)
        {
            // Only the header gets the incoming anchor and margin; every other view in the section
            // is chained from the header.
            constraintSet.Connect(section.Header.Id, ConstraintSet.Top,
                topAnchor, topAnchorSide, topMargin);

            constraintSet.Connect(section.Header.Id, ConstraintSet.Start,
                ConstraintSet.ParentId, ConstraintSet.Start, Context.GetPxValue(11));

            constraintSet.Connect(section.Header.Id, ConstraintSet.End,
                ConstraintSet.ParentId, ConstraintSet.End, Context.GetPxValue(29));
            // The header has a fixed height of 28, so the 50 top margin of the spinner starts from
            // a known point.
            constraintSet.ConstrainHeight(section.Header.Id, Context.GetPxValue(28f));

            constraintSet.Connect(section.PhoneCalls.Id, ConstraintSet.Top,
                section.Header.Id, ConstraintSet.Bottom, Context.GetPxValue(0f));
            constraintSet.Connect(section.PhoneCalls.Id, ConstraintSet.Start,
                ConstraintSet.ParentId, ConstraintSet.Start);
            constraintSet.Connect(section.PhoneCalls.Id, ConstraintSet.End,
                ConstraintSet.ParentId, ConstraintSet.End);

            constraintSet.Connect(section.Divider.Id, ConstraintSet.Top,
                section.PhoneCalls.Id, ConstraintSet.Bottom, Context.GetPxValue(0f));
            // The divider is inset from the phone-call item by the same 11 and 29 used for the
            // header, so it lines up with the header text rather than the full width.
            constraintSet.Connect(section.Divider.Id, ConstraintSet.Start,
                section.PhoneCalls.Id, ConstraintSet.Start, Context.GetPxValue(11f));
            constraintSet.Connect(section.Divider.Id, ConstraintSet.End,
                section.PhoneCalls.Id, ConstraintSet.End, Context.GetPxValue(29f));
            // A height of 1 makes the divider a thin rule between the two setting items.
            constraintSet.ConstrainHeight(section.Divider.Id, Context.GetPxValue(1f));

            constraintSet.Connect(section.ChangeProgram.Id, ConstraintSet.Top,
                section.Divider.Id, ConstraintSet.Bottom, Context.GetPxValue(0f));
            constraintSet.Connect(section.ChangeProgram.Id, ConstraintSet.Start,
                ConstraintSet.ParentId, ConstraintSet.Start);
            constraintSet.Connect(section.ChangeProgram.Id, ConstraintSet.End,
                ConstraintSet.ParentId, ConstraintSet.End);

            // The spinner's bottom anchors to the last visible item: the program item if enabled,
            // else the phone-call item.
            int anchorOfSpinner = sectionModel.ChangeProgramEnabled ? section.ChangeProgram.Id : section.PhoneCalls.Id;
            // With both items shown the spinner ends 100 dp above the program item's bottom;
            // otherwise it is flush with its anchor.
            int spinnerMargin = sectionModel.BothEnabled ? 100 : 0;

            // The spinner's top is 50 below the header and its bottom is tied to an item, so it
            // covers the item area; this is why SetVisibility only makes items Invisible, not
            // Gone, while it shows. Example: with both items enabled its bottom is pulled 100
            // above the program item's bottom.
            constraintSet.Connect(section.Spinner.Id, ConstraintSet.Top,
                section.Header.Id, ConstraintSet.Bottom, Context.GetPxValue(50f));
            constraintSet.Connect(section.Spinner.Id, ConstraintSet.Bottom,
                anchorOfSpinner, ConstraintSet.Bottom, Context.GetPxValue(spinnerMargin));
            constraintSet.Connect(section.Spinner.Id, ConstraintSet.Start,
                ConstraintSet.ParentId, ConstraintSet.Start);
            constraintSet.Connect(section.Spinner.Id, ConstraintSet.End,
                ConstraintSet.ParentId, ConstraintSet.End);
        }

        protected override void Bind(MvxFluentBindingDescriptionSet<TapControlFragment, TapControlViewModel> set)
        {
            base.Bind(set);

            set.Bind(_rightSection.Header).To(vm => vm.RightSection.Header);
            set.Bind(_rightSection.PhoneCalls).To(vm => vm.RightSection.AnswerPhone);
            set.Bind(_rightSection.ChangeProgram).To(vm => vm.RightSection.ChangeProgram);
            set.Bind(_rightSection.Spinner).To(vm => vm.RightSection.Spinner);
            // Bind() without a view targets the fragment itself, and the property is found by the
            // name string, so renaming RightSpinnerUpdate needs this string changed too.
            set.Bind().For("RightSpinnerUpdate").To(vm => vm.RightSection.ShowSpinner);

            set.Bind(_leftSection.Header).To(vm => vm.LeftSection.Header);
            set.Bind(_leftSection.PhoneCalls).To(vm => vm.LeftSection.AnswerPhone);
            set.Bind(_leftSection.ChangeProgram).To(vm => vm.LeftSection.ChangeProgram);
            set.Bind(_leftSection.Spinner).To(vm => vm.LeftSection.Spinner);
            set.Bind().For("LeftSpinnerUpdate").To(vm => vm.LeftSection.ShowSpinner);
        }
    }

    /// <summary>
    /// Holds one ear's views; properties are filled while the section's controls are being
    /// enumerated.
    /// </summary>
    internal class TapControlSection
    {
        public LabelControl Header { get; set; }
        public SettingsItemControl PhoneCalls { get; set; }
        public SettingsItemControl ChangeProgram { get; set; }
        public View Divider { get; set; }
        public SpinnerControl Spinner { get; set; }

        /// <summary>
        /// A disabled item is Gone and frees its space; an enabled item becomes Invisible while the
        /// spinner shows, so the layout keeps its place.
        /// </summary>
        public void SetVisibility(TapControlSectionModel model)
        {
            // Example: phone calls enabled, program disabled, spinner shown gives PhoneCalls
            // Invisible, ChangeProgram Gone and Spinner Visible; the divider follows BothEnabled
            // the same way.
            var showSpinner = model.ShowSpinner;
            var answerPhoneDisabled = !model.AnswerPhoneEnabled;
            var changeProgramDisabled = !model.ChangeProgramEnabled;
            var bothDisabled = !model.BothEnabled;

            SetVisibility(PhoneCalls, answerPhoneDisabled, showSpinner);
            SetVisibility(ChangeProgram, changeProgramDisabled, showSpinner);
            SetVisibility(Divider, bothDisabled, showSpinner);
            // The spinner is never Gone; it is only Invisible when not shown.
            SetVisibility(Spinner, false, !showSpinner);
        }

        private void SetVisibility(View view, bool disabled, bool invisible)
        {
            // Disabled is checked first, so Gone wins over Invisible whenever both flags are set.
            view.Visibility = disabled ? ViewStates.Gone : invisible ? ViewStates.Invisible : ViewStates.Visible;
        }
    }
}
