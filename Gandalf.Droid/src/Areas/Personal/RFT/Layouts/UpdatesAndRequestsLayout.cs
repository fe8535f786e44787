/*
 * Lays out the updates-and-requests page: a segmented control with "active" and "closed" segments
 * above a bound list of package rows. Tapping a segment writes OpenFilter or ClosedFilter into the
 * view model's ActiveItemFilter. The segments' "!" badges are recomputed from the view model's
 * badge counts at setup and on every change to PageElements. A tap on the list also tells the view
 * model to shrink its delete buttons. Measurement and layout are done by hand: the control is
 * inset horizontally and the list takes the remaining height below it.
 */
using System;

using Android.Content;
using Android.Content.PM;
using Android.Views;
using Android.Widget;

using Google.Android.Material.Chip;

using Gandalf.Utilities;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.Base;
using Gandalf.Droid.Shared.Graphics;
using Gandalf.Droid.Shared.ViewControls.Base;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.Droid.TypeFactories;
using Gandalf.ROS.UpdatesAndRequests;
using MvvmCross.Binding.BindingContext;
using Gandalf.ROS;
using MvvmCross.Platforms.Android.Binding.Views;
using AndroidX.CoordinatorLayout.Widget;
using Gandalf.Droid.Areas.Personal.RFT.Layouts;
using Android.Util;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using System.Collections.Generic;
using Gandalf.ROS.Common;
using MvvmCross.Platforms.Android.Binding.Builders;
using Gandalf.ViewModels.Common;
using Gandalf.Extensions;
using Timer = System.Timers.Timer;
using Gandalf.ViewModels.Common.Pages;
using Gandalf.Droid.Utils;
using AndroidX.RecyclerView.Widget;
using MvvmCross.Platforms.Android.Binding.ResourceHelpers;
using Gandalf.Common.ROI;
using Gandalf.Common.ROI.Android;
using Gandalf.Common.ROI.TypeFactories;
using Gandalf.ROI;
using MvvmCross.Platforms.Android.Binding.Generators;
using Gandalf.Classes;
using Android.Runtime;
using FFImageLoading;
using FFImageLoading.Transformations;
using FFImageLoading.Work;
using Gandalf.Logging;
using Gandalf.ViewModels.Common.CTA;
using Gandalf.Utilities.Utils;

namespace Gandalf.Droid.Areas.Personal.RFT.Layouts
{
    public class UpdatesAndRequestsLayout : ViewGroupBase<UpdatesAndRequestsLayout, UpdatesAndRequestsViewModel>
    {
        /// <summary>
        /// Its DataContext is the SegmentedViewModel held in segmentsVM. Its two press events are
        /// hooked up in OnPrepareControl and unhooked in Dispose.
        /// </summary>
        private readonly GraphicsSegmentedControl _graphicsSegmentedControl;

        public MvxListView Content { get; }

        /// <summary>
        /// Built in OnPrepareControl with two items: index 0 is the active (open) segment and index
        /// 1 is the closed segment. UpdateSegmentsBadges relies on that order.
        /// </summary>
        SegmentedViewModel segmentsVM = null;

        private readonly GNTouchHelper TouchHelper;
        private readonly int SegmentedControlHeight;
        private readonly int SegmentedControlLeftRightPadding;
        private readonly int SegmentedControlTopPadding;

        public UpdatesAndRequestsLayout(Context context) : base(context)
        {
            SegmentedControlHeight = context.GetPxValue(36);
            SegmentedControlLeftRightPadding = context.GetPxValue(54);
            SegmentedControlTopPadding = context.GetPxValue(5);

            _graphicsSegmentedControl = new GraphicsSegmentedControl(context);
            _graphicsSegmentedControl.Id = Resource.Id.segmentedControl;
            AddView(_graphicsSegmentedControl);

            // The list is created with a mapping that renders each
            // UpdateAndRequestPageElementViewModel as a PackageLayout row.
            Content = (MvxListView)RosListHelper.GenerateListView(context, (IMvxAndroidBindingContext)BindingContext, null,
                                       new Dictionary<Type, Type>
                                       {
                                               { typeof(UpdateAndRequestPageElementViewModel), typeof(PackageLayout) }
                                       });
            AddView(Content);

            // Used to tell a tap apart from other touches on the list, such as a scroll.
            TouchHelper = new GNTouchHelper(Context, true);
            Content.Touch += ShrinkDeleteButtons;
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int height = MeasureSpec.GetSize(heightMeasureSpec);
            int width = MeasureSpec.GetSize(widthMeasureSpec);
            // The control is inset by the padding on both sides. For example, if GetPxValue(54)
            // returns 162 and the width is 1080, the control is measured 756 wide.
            var segmentedControlWidth = width - (SegmentedControlLeftRightPadding * 2);
            _graphicsSegmentedControl.Measure(MeasureSpec.MakeMeasureSpec(segmentedControlWidth, MeasureSpecMode.Exactly), MeasureSpec.MakeMeasureSpec(SegmentedControlHeight, MeasureSpecMode.Exactly));
            Content.Measure(
             MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Exactly),
             MeasureSpec.MakeMeasureSpec(height - _graphicsSegmentedControl.MeasuredHeight, MeasureSpecMode.Exactly));
            SetMeasuredDimension(width, height);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            // Places the control at the top padding, inset by the horizontal padding on both
            // sides.
            _graphicsSegmentedControl.Layout(SegmentedControlLeftRightPadding, SegmentedControlTopPadding, MeasuredWidth - SegmentedControlLeftRightPadding, _graphicsSegmentedControl.MeasuredHeight + SegmentedControlTopPadding);
            // Places the list under the control with the same gap as the top padding, stretching
            // to the bottom edge.
            Content.Layout(0, _graphicsSegmentedControl.Bottom + SegmentedControlTopPadding, MeasuredWidth, MeasuredHeight);
        }

        protected override void OnPrepareControl(MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<UpdatesAndRequestsLayout, UpdatesAndRequestsViewModel> set)
        {
            Content.ItemsSource = ViewModel.PageElements;

            // Any filter other than OpenFilter selects segment 1. A null ViewModel gives segment
            // 0.
            bool segmentIsClosed = ViewModel != null && ViewModel.ActiveItemFilter != UpdatesAndRequestsViewModel.ItemFilter.OpenFilter;
            this.segmentsVM = SegmentedViewModel.CreateActiveClosed(segmentIsClosed ? 1 : 0);

            _graphicsSegmentedControl.LeftPressed += ShowActiveFilter;
            _graphicsSegmentedControl.RightPressed += ShowClosedFilter;
            _graphicsSegmentedControl.DataContext = segmentsVM;

            // Sets the badges once for the current elements. The handler below keeps them in step
            // as items are added or removed.
            UpdateSegmentsBadges();
            this.ViewModel.PageElements.CollectionChanged += (sender, e) =>
            {
                UpdateSegmentsBadges();
            };
        }

        private void ShowActiveFilter(object sender, EventArgs e)
        {
            if (ViewModel != null)
            {
                // The view model owns the filtering; this handler only switches which filter is
                // active.
                ViewModel.ActiveItemFilter = UpdatesAndRequestsViewModel.ItemFilter.OpenFilter;
            }
        }

        private void ShowClosedFilter(object sender, EventArgs e)
        {
            if (ViewModel != null)
            {
                ViewModel.ActiveItemFilter = UpdatesAndRequestsViewModel.ItemFilter.ClosedFilter;
            }
        }

        private void ShrinkDeleteButtons(object sender, Android.Views.View.TouchEventArgs e)
        {
            // Only a tap shrinks the delete buttons. Scrolls and other gestures leave them as they
            // are.
            if (TouchHelper.IsClick(e))
            {
                ViewModel?.ShrinkDeletButtonsCommand.Execute();
            }

            // Leaves the touch unhandled so the list still scrolls and its rows still receive
            // taps.
            e.Handled = false;
        }

        private void UpdateSegmentsBadges()
        {
            if (ViewModel is null)
            {
                return;
            }

            var openCount = ViewModel.GetBadgeCount(UpdatesAndRequestsViewModel.ItemFilter.OpenFilter);
            var closeCount = ViewModel.GetBadgeCount(UpdatesAndRequestsViewModel.ItemFilter.ClosedFilter);

            // The badge shows "!" only when a count is above zero; it is never the number itself.
            // For example, 3 open and 0 closed items mark only the active segment, and an empty
            // StringsIds clears the other.
            segmentsVM.Items[0].Badge = openCount > 0
                ?      new StringsIds(UITestIDs.NoticeOpenCount, "!")
                :   new StringsIds();
            segmentsVM.Items[1].Badge = closeCount > 0
                ?      new StringsIds(UITestIDs.NoticeCloseCount, "!")
                :   new StringsIds();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // Unhooks the named handlers only on an explicit dispose, so the control and list no
            // longer call into this layout.
            if (disposing)
            {
                _graphicsSegmentedControl.LeftPressed -= ShowActiveFilter;
                _graphicsSegmentedControl.RightPressed -= ShowClosedFilter;
                Content.Touch -= ShrinkDeleteButtons;
            }
        }
    }
}
