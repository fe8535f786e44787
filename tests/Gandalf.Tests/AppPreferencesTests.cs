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
            Screen.Tap(main.BottomMenu.MoreTab);
            MoreFragment more = null;
            Assert.True(RunningApp.PumpUntil(() => (more = main.SupportFragmentManager.Fragments
                .SelectMany(f => f.ChildFragmentManager.Fragments.Prepend(f)).OfType<MoreFragment>().FirstOrDefault())?.View != null));
            var menu = more.View.FindViewById<MenuListLayout>(Resource.Id.menuList);
            var viewModel = (MoreViewModel)((IMvxView)more).ViewModel;
            var settings = Mvx.IoCProvider.Resolve<IPersistenceManager>();
            var tipsLevel = settings.GetUserSettingAsInt("settings.nudging.level");

            // The rows are found by the text they show (the string tables hold keys as texts), each time, as the list rebinds its rows.
            var rows = new[] { "MoreApplicationAutoActiveFavoriteLocationsText", "ACCSettingsAuracastToggle", "MoreApplicationEnableTipsText" };
            Assert.True(RunningApp.PumpUntil(() => Views.Texts(menu).Contains("MorePairNewACC")));
            var before = rows.Select(row => SwitchOfRow(menu, row).Checked).ToArray();

            foreach (var row in rows) Screen.Tap(SwitchOfRow(menu, row));
            // Turned on, the tips ask for their level on a screen of their own; the user goes back from it.
            Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.Last() is not MainActivity));
            ActivityThread.Activities.Last().OnBackPressed();
            Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.Last() == main));

            var nextStart = (IPersistenceManager)new EncryptedPersistenceDroidManagerFactory(Application.Context).CreateInstance().Result;
            Assert.Equal(before.Select(b => !b), rows.Select(row => SwitchOfRow(menu, row).Checked));
            Assert.Equal(before.Select(b => !b), new[] { viewModel.FavoritesAutoUpdate, viewModel.AuracastIntroductory, viewModel.GuidingTipsSwitch.SwitchViewModel.SelectedValue });
            Assert.Equal(!before[2], Mvx.IoCProvider.Resolve<INudgingManager>().NudgingEnabled);
            Assert.Equal(before.Select(b => !b), new[] { nextStart.GetFavoritesAutoUpdate(false), nextStart.GetAuracastIntroductory(), nextStart.GetUserSettingAsBool("settings.nudging.status") });

            // Turning the tips off forgets their level (turning them on again would ask for it):
            // the level is put back, then the switches are tapped back (the tips, now on, turn off first).
            settings.SetUserSetting("settings.nudging.level", tipsLevel);
            foreach (var row in rows.Reverse()) Screen.Tap(SwitchOfRow(menu, row));
            nextStart = (IPersistenceManager)new EncryptedPersistenceDroidManagerFactory(Application.Context).CreateInstance().Result;
            Assert.Equal(before, new[] { nextStart.GetFavoritesAutoUpdate(false), nextStart.GetAuracastIntroductory(), nextStart.GetUserSettingAsBool("settings.nudging.status") });
            Screen.Tap(main.BottomMenu.HomeTab);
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
