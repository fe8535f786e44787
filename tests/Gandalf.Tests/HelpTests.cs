/*
 * Walks the help flow from the Personal tab. It finds the help row by its destination view model,
 * opens the programs chapter from the chapter list, and checks each pager page against its
 * HelpItems entry for title, layout order and video file. Icons, layout and playback settle
 * several main-loop turns after each tap, so every check waits through RunningApp.PumpUntil. The
 * finally block closes the pager, then help, then returns to the Home tab, so later tests start
 * from the main screen.
 */
using System.Linq;
using Android.App;
using Gandalf.Droid.Areas.Personal;
using Gandalf.Droid.Areas.Personal.Learning;
using Gandalf.Droid.Shared.GNBindableLayouts.ViewPager;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.Droid.Shared.ViewControls.MenuList;
using Gandalf.ViewModels.Help;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.Platforms.Android.Binding.Views;
using Xunit;
using Resource = Gandalf.Droid.Resource;

namespace Gandalf.Tests
{
    [Collection(nameof(RunningApp))]
    public class HelpTests
    {
        /// <summary>
        /// Help opens from the personal tab (its last row above the tab bar); its programs chapter opens in its pager,
        /// each page with its title and text above its video playing; closing the pager and help goes back to the main screen.
        /// </summary>
        [Fact]
        public void AHelpChapterShowsItsPagesAndPlaysTheirVideos()
        {
            Android.OS.Looper.PrepareMainLooper();
            var main = (Gandalf.Droid.MainActivity)ActivityThread.Activities.Last();
            Screen.Tap(main.BottomMenu.PersonalTab);
            var menu = main.SupportFragmentManager.Fragments.OfType<PersonalFragment>().Single().View.FindViewById<MenuListLayout>(Resource.Id.menu);
            // Waits until the menu has rows and no pending layout, so the bounds compared are
            // current. The last row must sit above the bottom tab bar to be tappable.
            Assert.True(RunningApp.PumpUntil(() => menu.ChildCount > 0 && !menu.IsLayoutRequested) && Views.Above(menu.GetChildAt(menu.ChildCount - 1), main.BottomMenu), "Personal's last row lies under the tab bar");
            // Rows are matched by their view holder's view model, whose destination must be
            // HelpViewModel; Single throws unless exactly one row leads there.
            Screen.Tap(Enumerable.Range(0, menu.ChildCount).Select(menu.GetChildAt)
                .Single(row => (menu.GetChildViewHolder(row) as MvxRecyclerViewHolder)?.DataContext is MenuItemViewModel item && item.DestinationViewModelType == typeof(HelpViewModel)));
            var help = Screen.Fragment<LearningFragment>();

            var chapters = help.View.FindViewById<MvxListView>(Resource.Id.listView1);
            // The chapter's position comes from the adapter's raw items, matched by UITestID. It
            // is then used as a child index, which matches only while the list shows its rows from
            // the first one.
            var programs = Enumerable.Range(0, chapters.Adapter.Count)
                .Single(i => ((HelpGroupsViewModel)((MvxAdapter)chapters.Adapter).GetRawItem(i)).Header.Text.UITestID == "HelpChapterTitlePrograms");
            // A height above 1 is taken as the chapter icon having loaded and been measured.
            Assert.True(RunningApp.PumpUntil(() => chapters.GetChildAt(programs).FindViewById(Resource.Id.ImageIconForScreen).Height > 1)); // the chapter's icon
            Screen.Tap(chapters.GetChildAt(programs));
            Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.Last() is HelpViewPagerActivity));
            var chapter = (HelpViewPagerActivity)ActivityThread.Activities.Last();
            // The same wait for the back arrow, which the finally block taps to close the chapter.
            Assert.True(RunningApp.PumpUntil(() => Views.Find<HeaderControl>(chapter.Window.DecorView).Single().ButtonViews[0].Icon.Height > 1)); // its back arrow

            try
            {
                var pager = chapter.FindViewById<BindableViewPager>(Resource.Id.viewPager);
                var pages = Views.Find<LearningCardView>(pager).ToList();
                var items = chapter.ViewModel.Group.HelpItems;
                // One pager page per help item; the checks below pair them by position with Zip.
                Assert.Equal(items.Count, pages.Count);
                // Each video plays once its player is prepared, a few main-loop turns after the page is shown.
                Assert.True(RunningApp.PumpUntil(() => pages.Zip(items).All(p => (p.Second.HelpVideo?.VideoName != null) == (PlayerOf(p.First.FindViewById<VideoViewTexture>(Resource.Id.video_view))?.IsPlaying == true))));
                foreach (var (page, item) in pages.Zip(items))
                {
                    Assert.Equal(item.Title.Text.Text, page.FindViewById<LabelControl>(Resource.Id.title).Text);
                    Assert.True(Views.Above(page.FindViewById(Resource.Id.textBox), page.FindViewById(Resource.Id.imageVideoBox)));
                    var video = item.HelpVideo?.VideoName;
                    var player = PlayerOf(page.FindViewById<VideoViewTexture>(Resource.Id.video_view));
                    if (video != null)
                        Assert.EndsWith(video + ".mp4", player.DataSource);
                }

                // A swipe to the left across the page shows the next one.
                HomeScreen.Swipe(chapter.Window.DecorView, pager.Width * 0.9f, pager.Top + pager.Height / 2f, -pager.Width * 0.8f);
                // The swipe starts at 90% of the pager's width and goes left by 80%, moving from
                // page 0 to page 1.
                Assert.Equal(1, pager.CurrentItem);
            }
            finally
            {
                // The back arrow closes the chapter activity, and help is closed only after that
                // activity is destroyed.
                Screen.Tap(Views.Find<HeaderControl>(chapter.Window.DecorView).Single().ButtonViews[0]);
                Assert.True(RunningApp.PumpUntil(() => chapter.IsDestroyed));
                Screen.Tap(Views.Find<HeaderControl>(help.View).Single().ButtonViews[0]);
                Assert.True(RunningApp.PumpUntil(() => !main.SupportFragmentManager.Fragments.OfType<LearningFragment>().Any()));
                Screen.Tap(main.BottomMenu.HomeTab);
            }
        }

        /// <summary>
        /// Reads the MediaPlayer from the non-public instance field _mediaPlayer by reflection;
        /// callers apply ?. to the result because it can be null.
        /// </summary>
        private static Android.Media.MediaPlayer PlayerOf(VideoViewTexture video) =>
            (Android.Media.MediaPlayer)typeof(VideoViewTexture).GetField("_mediaPlayer", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(video);
    }
}
