/*
 * Builds an NPS dialog whose custom area lists checkboxes bound to the view model's CheckboxList,
 * with a thin divider above the list. Content creation adds the list and the divider to the custom
 * container, and binding connects the list's items. The constraint hooks place the container
 * between the message label and the horizontal divider, then stack the divider and the list inside
 * it. A property lets callers enable or disable the primary button and recolors its label to
 * match.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using AndroidX.ConstraintLayout.Widget;
using Gandalf.Droid.Areas.CustomViews;
using Gandalf.Droid.Areas.Personal.ROS;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.Graphics.Drawables;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.Extensions;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.NPS;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;

namespace Gandalf.Droid.Areas.NPS
{

    public class NPSRatingDetailsDialogFragment : NPSBaseDialogFragment<NPSRatingDetailsDialogFragment, NPSRatingDetailsDialogViewModel>
    {

        /// <summary>
        /// Created in AddCustomContainerControlContent, like the divider below; both stay null
        /// until then.
        /// </summary>
        private MvxListView _npsList;
        private View _npsListTopDivider;

        public NPSRatingDetailsDialogFragment()
        {
        }

        public NPSRatingDetailsDialogFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            // check custom constructor: https://forums.xamarin.com/discussion/113065/mandatory-call-to-constructor-with-javaref-and-transfer
        }

        /// <summary>
        /// The getter reports the button's own state. The setter recolors the label with the
        /// theme's normal or disabled button color, chosen from the button's state after
        /// assignment.
        /// </summary>
        public bool IsPrimaryButtonEnabled
        {
            get => _primaryButton.Enabled;
            set
            {
                _primaryButton.Enabled = value;
                var color = _primaryButton.Enabled ? SharedThemeManager.LightTheme.ButtonStyle.NormalColor.ToDroidColor() : SharedThemeManager.LightTheme.ButtonStyle.DisabledColor.ToDroidColor();
                _primaryButton.Label.SetTextColor(color);
            }
        }

        protected override void AddCustomContainerControlContent(Context context)
        {
            // Created with a plain MvxAdapter, which is replaced right after by an ROSListAdapter
            // mapping CheckboxViewModel to GNCheckbox. The zero-inset divider drawable separates
            // the rows.
            _npsList = new MvxListView(Context, null, new MvxAdapter(Context, (IMvxAndroidBindingContext)BindingContext))
            {
                // The generated id is what the ConstraintSet calls refer to, and a width of 0
                // leaves the width to the start and end constraints.
                Id = View.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, ViewGroup.LayoutParams.MatchParent),
                Divider = new ListDividerDrawable(context, 0, 0, 0, 0)
            };


            (_npsList).Adapter = ROSListAdapter.Create(Context, (IMvxAndroidBindingContext)BindingContext, new Dictionary<Type, Type>()
            {

                { typeof(CheckboxViewModel), typeof(GNCheckbox) }
            });

            // The line above the list; its height comes from DividerThickness in the constraint
            // set.
            _npsListTopDivider = new View(context)
            {
                Id = View.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, ViewGroup.LayoutParams.WrapContent),
                Background = CreateDividerDrawable()
            };
            // Both views go into the custom container, and its constraints then position them by
            // their ids.
            _customContainer.AddView(_npsList);
            _customContainer.AddView(_npsListTopDivider);
        }

        protected override void Bind(MvxFluentBindingDescriptionSet<NPSRatingDetailsDialogFragment, NPSRatingDetailsDialogViewModel> set)
        {
            base.Bind(set);

            // Each item in CheckboxList is drawn through the adapter set above.
            set.Bind(_npsList).For(v => v.ItemsSource).To(vm => vm.CheckboxList);

        }

        protected override void SetupCustomConstraints(ConstraintSet constraintSet)
        {
            constraintSet.Connect(_customContainer.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            constraintSet.Connect(_customContainer.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);
            // The container spans the parent and fills the space from the message label's bottom
            // to the divider's top.
            constraintSet.Connect(_customContainer.Id, ConstraintSet.Top, _messageLabel.Id, ConstraintSet.Bottom);
            constraintSet.Connect(_customContainer.Id, ConstraintSet.Bottom, _horizontalDivider.Id, ConstraintSet.Top);
            ApplyCustomConstraintsToCustomControl();
        }

        protected override void SetupCustomControlConstraints(ConstraintSet constraintSet)
        {
            // The dp values are scaled by density and truncated; for example, a 1 dp thickness at
            // density 2.75 gives 2.75, which becomes 2 px.
            int topMargin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, ViewModel.TableTopMargin, Resources.DisplayMetrics);
            var individualDividerThickness = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, ViewModel.DividerThickness, Resources.DisplayMetrics);
            constraintSet.Connect(_npsListTopDivider.Id, ConstraintSet.Top, ConstraintSet.ParentId, ConstraintSet.Top, topMargin);
            constraintSet.Connect(_npsListTopDivider.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            constraintSet.Connect(_npsListTopDivider.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);
            constraintSet.ConstrainHeight(_npsListTopDivider.Id, individualDividerThickness);

            // The list hangs from the divider's bottom and reaches the parent's bottom, so the
            // divider sits between the top margin and the first row.
            constraintSet.Connect(_npsList.Id, ConstraintSet.Top, _npsListTopDivider.Id, ConstraintSet.Bottom);
            constraintSet.Connect(_npsList.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            constraintSet.Connect(_npsList.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);
            constraintSet.Connect(_npsList.Id, ConstraintSet.Bottom, ConstraintSet.ParentId, ConstraintSet.Bottom);
        }

    }
}
