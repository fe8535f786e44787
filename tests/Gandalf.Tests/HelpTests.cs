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
        /// Help opens from the personal tab; its programs chapter opens in its pager, each page with its
        /// title and its video playing; closing the pager and help goes back to the main screen.
        /// </summary>
        [Fact]
        public void AHelpChapterShowsItsPagesAndPlaysTheirVideos()
        {
            Android.OS.Looper.PrepareMainLooper();
            var main = (Gandalf.Droid.MainActivity)ActivityThread.Activities.Last();
            main.BottomMenu.PersonalTab.PerformClick();
            var menu = main.SupportFragmentManager.Fragments.OfType<PersonalFragment>().Single().View.FindViewById<MenuListLayout>(Resource.Id.menu);
            Enumerable.Range(0, menu.ChildCount).Select(menu.GetChildAt)
                .Single(row => (menu.GetChildViewHolder(row) as MvxRecyclerViewHolder)?.DataContext is MenuItemViewModel item && item.DestinationViewModelType == typeof(HelpViewModel))
                .PerformClick();
            Assert.True(RunningApp.PumpUntil(() => main.SupportFragmentManager.Fragments.OfType<LearningFragment>().Any()));
            var help = main.SupportFragmentManager.Fragments.OfType<LearningFragment>().Single();

            var chapters = help.View.FindViewById<MvxListView>(Resource.Id.listView1);
            var programs = Enumerable.Range(0, chapters.Adapter.Count)
                .Single(i => ((HelpGroupsViewModel)((MvxAdapter)chapters.Adapter).GetRawItem(i)).Header.Text.UITestID == "HelpChapterTitlePrograms");
            chapters.PerformItemClick(chapters.GetChildAt(programs), programs, programs);
            Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.Last() is HelpViewPagerActivity));
            var chapter = (HelpViewPagerActivity)ActivityThread.Activities.Last();

            try
            {
                var pages = Views.Find<LearningCardView>(chapter.FindViewById<BindableViewPager>(Resource.Id.viewPager)).ToList();
                var items = chapter.ViewModel.Group.HelpItems;
                Assert.Equal(items.Count, pages.Count);
                // Each video plays once its player is prepared, a few main-loop turns after the page is shown.
                Assert.True(RunningApp.PumpUntil(() => pages.Zip(items).All(p => (p.Second.HelpVideo?.VideoName != null) == (PlayerOf(p.First.FindViewById<VideoViewTexture>(Resource.Id.video_view))?.IsPlaying == true))));
                foreach (var (page, item) in pages.Zip(items))
                {
                    Assert.Equal(item.Title.Text.Text, page.FindViewById<LabelControl>(Resource.Id.title).Text);
                    var video = item.HelpVideo?.VideoName;
                    var player = PlayerOf(page.FindViewById<VideoViewTexture>(Resource.Id.video_view));
                    if (video != null)
                        Assert.EndsWith(video + ".mp4", player.DataSource);
                }
            }
            finally
            {
                chapter.ViewModel.CloseViewCommand.Execute(null);
                Assert.True(RunningApp.PumpUntil(() => chapter.IsDestroyed));
                help.ViewModel.HeaderControl.ButtonList.First().Click.Execute(null);
                Assert.True(RunningApp.PumpUntil(() => !main.SupportFragmentManager.Fragments.OfType<LearningFragment>().Any()));
                main.BottomMenu.HomeTab.PerformClick();
            }
        }

        private static Android.Media.MediaPlayer PlayerOf(VideoViewTexture video) =>
            (Android.Media.MediaPlayer)typeof(VideoViewTexture).GetField("_mediaPlayer", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(video);
    }
}
