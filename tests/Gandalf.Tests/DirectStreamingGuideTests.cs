using System.Linq;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.ViewModels;
using Gandalf.ViewModels.Help;
using MvvmCross.Platforms.Android.Views.Fragments;
using Xunit;

namespace Gandalf.Tests
{
    [Collection(nameof(RunningApp))]
    public class DirectStreamingGuideTests
    {
        /// <summary>
        /// With the demo instruments paired, the Personal tab lists the direct-streaming guide,
        /// and its item opens the guide's page for this phone and instruments; its back button
        /// closes it.
        /// </summary>
        [Fact]
        public void WithTheInstrumentsPairedThePersonalTabOpensTheDirectStreamingGuide()
        {
            using var paired = new PairedDemoInstruments();
            try
            {
                Screen.TapPersonalMenuItem("MyCyvezoLearningMenuTitleDirectStreaming");
                Assert.True(RunningApp.PumpUntil(() => Guide() != null));
                // The failure page: each number beside its point, the button after the text.
                Assert.IsType<AshaGuideFailureViewModel>(Guide());
                var page = new[] { "bulletNumber1", "bulletPoint1", "bulletNumber2", "bulletPoint2", "gotoBluetoothSettingsButton" }.Select(Screen.Main.View<Android.Views.View>).ToList();
                Assert.True(RunningApp.PumpUntil(() => page.All(v => v.Width > 0) && Views.LeftOf(page[0], page[1]) && Views.LeftOf(page[2], page[3]) && Views.Above(page[1], page[3]) && Views.Above(page[3], page[4])));
                Screen.Tap(Screen.All<HeaderControl>(Screen.Main.Window.DecorView).Single(h => h.DataContext == Guide().HeaderControl).ButtonViews.Single());
                Assert.True(RunningApp.PumpUntil(() => Guide() == null));
            }
            finally
            {
                Screen.Tap(Screen.Main.BottomMenu.HomeTab);
            }
        }

        private static AshaGuideBaseViewModel Guide() =>
            Screen.Main.SupportFragmentManager.Fragments.OfType<MvxFragment>().Select(f => f.ViewModel).OfType<AshaGuideBaseViewModel>().LastOrDefault();
    }
}
