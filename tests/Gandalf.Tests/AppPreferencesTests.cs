using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using Gandalf.Droid;
using Gandalf.Droid.Areas.More;
using Gandalf.Droid.Shared.ViewControls.MenuList;
using Gandalf.Droid.Shared.ViewControls.MenuList.Views;
using Gandalf.Extensions;
using Gandalf.Nudging;
using Gandalf.ViewModels;
using MvvmCross;
using MvvmCross.Views;
using Persistence;
using Persistence.Droid;
using Xunit;

namespace Gandalf.Tests
{
    [Collection(nameof(RunningApp))]
    public class AppPreferencesTests
    {
        [Fact]
        public void TheMoreSwitchesChangeTheSettingsTheAppReadsAtItsNextStart()
        {
            Android.OS.Looper.PrepareMainLooper();
            // Outside demo mode the guiding tips switch is enabled and the Auracast one is shown
            // on the main screen that pairing shows.
            using var paired = new PairedDemoInstruments();
            var main = (MainActivity)ActivityThread.Activities.Last();
            main.BottomMenu.MoreTab.PerformClick();
            MoreFragment more = null;
            Assert.True(RunningApp.PumpUntil(() => (more = main.SupportFragmentManager.Fragments
                .SelectMany(f => f.ChildFragmentManager.Fragments.Prepend(f)).OfType<MoreFragment>().FirstOrDefault())?.View != null));
            var menu = more.View.FindViewById<MenuListLayout>(Resource.Id.menuList);
            var viewModel = (MoreViewModel)((IMvxView)more).ViewModel;
            var settings = Mvx.IoCProvider.Resolve<IPersistenceManager>();
            var tipsLevel = settings.GetUserSettingAsInt("settings.nudging.level");

            // The rows are found by the text they show (the string tables hold keys as texts).
            var tips = SwitchOfRow(menu, "MoreApplicationEnableTipsText");
            var autoActivate = SwitchOfRow(menu, "MoreApplicationAutoActiveFavoriteLocationsText");
            var auracast = SwitchOfRow(menu, "ACCSettingsAuracastToggle");
            Assert.Contains("MorePairNewACC", Views.Texts(menu));
            var before = new[] { tips.Checked, autoActivate.Checked, auracast.Checked };

            tips.PerformClick();
            autoActivate.PerformClick();
            auracast.PerformClick();

            var nextStart = (IPersistenceManager)new EncryptedPersistenceDroidManagerFactory(Application.Context).CreateInstance().Result;
            Assert.Equal(before.Select(b => !b), new[] { tips.Checked, autoActivate.Checked, auracast.Checked });
            Assert.Equal(before.Select(b => !b), new[] { viewModel.GuidingTipsSwitch.SwitchViewModel.SelectedValue, viewModel.FavoritesAutoUpdate, viewModel.AuracastIntroductory });
            Assert.Equal(!before[0], Mvx.IoCProvider.Resolve<INudgingManager>().NudgingEnabled);
            Assert.Equal(before.Select(b => !b), new[] { nextStart.GetUserSettingAsBool("settings.nudging.status"), nextStart.GetFavoritesAutoUpdate(false), nextStart.GetAuracastIntroductory() });

            // Turning the tips off forgets their level (turning them on again would ask for it):
            // the level is put back, then the switches are tapped back.
            settings.SetUserSetting("settings.nudging.level", tipsLevel);
            tips.PerformClick();
            autoActivate.PerformClick();
            auracast.PerformClick();
            nextStart = (IPersistenceManager)new EncryptedPersistenceDroidManagerFactory(Application.Context).CreateInstance().Result;
            Assert.Equal(before, new[] { nextStart.GetUserSettingAsBool("settings.nudging.status"), nextStart.GetFavoritesAutoUpdate(false), nextStart.GetAuracastIntroductory() });
            main.BottomMenu.HomeTab.PerformClick();
            Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.Last() == main));
        }

        private static Switch SwitchOfRow(ViewGroup menu, string text)
        {
            var row = Enumerable.Range(0, menu.ChildCount).Select(menu.GetChildAt).OfType<MenuSwitchItemView>()
                .Single(r => Enumerable.Range(0, r.ChildCount).Select(r.GetChildAt).OfType<TextView>().Any(t => t is not Switch && t.Text == text));
            return Enumerable.Range(0, row.ChildCount).Select(row.GetChildAt).OfType<Switch>().Single();
        }
    }
}
