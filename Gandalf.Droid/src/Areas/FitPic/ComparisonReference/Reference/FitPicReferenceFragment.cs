/*
 * Reference screen that adds a ViewPager of fit images between the navigation bar and the right
 * button. The pager's adapter is built after the first global layout, because the pages need the
 * pager's measured size. The left and right buttons and swipes are kept in step. A button tap
 * moves the padding and changes the page. A swipe calls the same handler with a bool sender, so
 * only the padding moves. Padding on the side away from the current page lets the neighbouring
 * page show at the edge.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Areas.FitPic.ComparisonReference.Base;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Views.Base;
using Gandalf.FitPic;
using Gandalf.FitPic.ViewModels;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.ViewPager.Widget;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace Gandalf.Droid.Areas.FitPic.ComparisonReference.Reference
{
    public class FitPicReferenceFragment : BaseFitPicComparisonFragment<FitPicReferenceFragment, FitPicReferenceViewModel>, ViewTreeObserver.IOnGlobalLayoutListener
    {
        private ViewPager _viewPager;
        private int _viewPagerEdgePadding;

        public override void OnViewCreated (View view, Android.OS.Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // At this point the pager has not been measured, so Width and Height would be zero.
            // The adapter is deferred to OnGlobalLayout.
            _viewPager.ViewTreeObserver.AddOnGlobalLayoutListener(this);
        }

        public void OnGlobalLayout ()
        {
            // The listener is removed first because global layout fires on every layout pass.
            // Otherwise the adapter would be rebuilt each time.
            _viewPager.ViewTreeObserver.RemoveOnGlobalLayoutListener(this);

            var viewPagerSize = new Size(_viewPager.Width, _viewPager.Height);
            // The measured pager size is passed on so each page can size its image.
            _viewPager.Adapter = new ItemPagerAdapter(_viewPager.Context, ViewModel.Items, viewPagerSize);
        }

        protected override IEnumerable<View> CreateControls (Context context)
        {
            return base.CreateControls(context).Append(CreateImageCollectionViewControl(context));
        }

        protected override void SetupConstraints (ConstraintSet constraintSet)
        {
            base.SetupConstraints(constraintSet);
            SetupImageCollectionViewConstraints(constraintSet);
        }

        private View CreateImageCollectionViewControl (Context context)
        {
            // With two or more items, GetPxValue(60) of padding leaves room for the next page to
            // peek in. A single item gets no padding and fills the width.
            _viewPagerEdgePadding = ViewModel.Items.Count > 1 
                ? context.GetPxValue(60) 
                : 0;
            
            _viewPager = new ViewPager(context)
            {
                Id = Resource.Id.fitpic_reference_comparison_imageview,
                LayoutParameters = new ViewGroup.LayoutParams(0, 0)
            };

            var pageMargin = context.GetPxValue(15);

            // Without this, pages would be clipped at the padding and the neighbouring page could
            // not show in the padded area.
            _viewPager.SetClipToPadding(false);
            // Starts with end padding, which matches page 0 and the left-button state.
            _viewPager.SetPadding(0, 0, _viewPagerEdgePadding, 0);
            _viewPager.PageMargin = pageMargin;
            _viewPager.PageSelected += ViewPager_PageSelected;

            return _viewPager;
        }

        // Left button => Click left dot
        protected override void LeftButton_Click (object sender, EventArgs e)
        {
            base.LeftButton_Click(sender, e);

            _viewPager.SetPadding(0, 0, _viewPagerEdgePadding, 0);
            // A bool sender means the call came from a swipe, where the pager is already on page
            // 0, so only the padding is changed.
            if (!(sender is bool)) _viewPager.SetCurrentItem(0, true);
        }

        // Right button => Click right dot
        protected override void RightButton_Click (object sender, EventArgs e)
        {
            base.RightButton_Click(sender, e);

            // Moves the padding to the start so the previous page peeks in from the left while
            // page 1 is shown.
            _viewPager.SetPadding(_viewPagerEdgePadding, 0, 0, 0);
            if (!(sender is bool)) _viewPager.SetCurrentItem(1, true);
        }

        // User has swiped
        private void ViewPager_PageSelected (object sender, ViewPager.PageSelectedEventArgs e)
        {
            // Only positions 0 and 1 are mapped to buttons. Any other page leaves the padding
            // unchanged.
            switch (e.Position)
            {
                case 0:
                    LeftButton_Click(true, EventArgs.Empty);
                    break;

                case 1:
                    RightButton_Click(true, EventArgs.Empty);
                    break;
            }
        }

        private void SetupImageCollectionViewConstraints (ConstraintSet constraintSet)
        {
            var marginTopNavbarViewPager = Context.GetPxValue(20);
            var marginEndRightButtonViewPager = Context.GetPxValue(8);
            var marginBottomRightButtonViewPager = Context.GetPxValue(20);

            // Pins the pager below the navigation bar and above the right button. Both sides use
            // the same horizontal margin.
            constraintSet.Connect(_viewPager.Id, ConstraintSet.Top, _navigationBar.Id, ConstraintSet.Bottom, marginTopNavbarViewPager);
            constraintSet.Connect(_viewPager.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start, marginEndRightButtonViewPager);
            constraintSet.Connect(_viewPager.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End, marginEndRightButtonViewPager);
            constraintSet.Connect(_viewPager.Id, ConstraintSet.Bottom, _rightButton.Id, ConstraintSet.Top, marginBottomRightButtonViewPager);
        }
    }
}
