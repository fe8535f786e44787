/*
 * Hosts the main screen's pages in an AndroidX ViewPager that ignores swipes, so the page changes
 * only when a bottom-menu tab is clicked. SetupTabBarListener must be called with the
 * BottomMenuLayout to wire those clicks; the clicked tab's ItemIndex becomes the current page,
 * without animation.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Gandalf.Droid.Areas.Main.BottomMenu;
using Gandalf.Droid.Shared.Base;
using Gandalf.Droid.Areas.Personal;
using Gandalf.ViewModels.Main;
using MvvmCross.Commands;
using MvvmCross;

namespace Gandalf.Droid.Areas.Main
{
    public class MainViewPager : global::AndroidX.ViewPager.Widget.ViewPager
    {
        public MainViewPager(Context context) : base(context)
        {
        }

        /// <summary>
        /// Keeps up to four pages on each side alive; the single-argument constructor leaves the
        /// default limit.
        /// </summary>
        public MainViewPager(Context context, IAttributeSet attrs):base(context, attrs){

            OffscreenPageLimit = 4;

        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            // Never allow swiping to switch between pages
            return false;
        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            // Never allow swiping to switch between pages
            return false;
        }

        public void SetupTabBarListener(BottomMenuLayout bottomMenuLayout)
        {
            bottomMenuLayout.TabItemClickedEvent += OnTabItemClicked;
        }

        private void OnTabItemClicked(object sender, TabItemClicEventArgs e)
        {
            SetCurrentItem(e.ItemIndex,false);
        }

    }
}
