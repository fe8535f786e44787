/*
 * Drives the running app through favourites: one test saves a favourite from fine tuning with a
 * name and a place, checks the details layout, then renames, applies and deletes it from the
 * program overview; the other saves one at a place, moves the phone away, changes program and
 * treble, and reports the place again so the geofence applies it. The phone's position is faked
 * with Geolocation.Report and region transitions with CrossGeofence.ReportLocation. The helpers
 * take and return the details activity, so Save(Named(name, WithPlace(...))) runs inside out.
 * CleanUp in finally deletes the favourites by name and restores the program found on the
 * instruments.
 */
using System.Linq;
using Android.Views;
using Android.Widget;
using CyveZo.App.Model;
using Gandalf.Droid.Areas.Home.Favorite;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.Droid.Shared.ViewControls.GainControl;
using Gandalf.Favorites;
using Gandalf.Managers;
using Position = Microsoft.Maui.Devices.Sensors.Location;
using Geolocation = Microsoft.Maui.Devices.Sensors.Geolocation;
using MvvmCross;
using Persistence;
using Plugin.Geofence;
using Xunit;

namespace Gandalf.Tests
{
    /// <summary>Favourites, with a name and a place, from fine tuning and from the program overview.</summary>
    [Collection(nameof(RunningApp))]
    public class FavoritesTests
    {
        /// <summary>
        /// xUnit makes a new instance of the class for each test, so these are resolved from the
        /// container again before every test.
        /// </summary>
        private readonly IFavoriteManager favorites = Mvx.IoCProvider.Resolve<IFavoriteManager>();
        private readonly IProgramManager programs = Mvx.IoCProvider.Resolve<IProgramManager>();
        private readonly IHearingSystem system = Mvx.IoCProvider.Resolve<IHearingModel>().CurrentHearingSystem;

        [Fact]
        public void AFavoriteSavedFromFineTuningWithANameAndAPlaceIsListedRenamedAppliedAndDeleted()
        {
            Android.OS.Looper.PrepareMainLooper();
            // The program found on the instruments, which CleanUp presses again at the end.
            var found = HomeScreen.ProgramOnInstruments;
            // The favourite's place is taken from this position, as the check on its latitude and
            // longitude below shows.
            Geolocation.Report(new Position(55.6761, 12.5683)); // where the phone is
            try
            {
                HomeScreen.PressInstrumentsButton(ProgramIndex.P2);
                var fineTuning = HomeScreen.OpenFineTuning();
                // The second footer button of fine tuning opens the favourite details for the
                // settings now on the instruments.
                Screen.Tap(fineTuning.View<FooterControl>("footer").ButtonViews[1]);
                Save(Named("Kitchen", WithPlace(HomeScreen.Opens<FavoriteDetailsActivity>())));
                // Saving from fine tuning returns to fine tuning, not to the main screen.
                HomeScreen.Opens<Droid.Areas.Finetune.FineTuneActivity>();
                var saved = favorites.Favorites.Single(f => f.FriendlyName == "Kitchen");
                // Program, latitude and longitude are compared as one tuple, so a failure shows
                // all three at once.
                Assert.Equal(((uint)ProgramIndex.P2, 55.6761, 12.5683), (saved.ProgramIndex, saved.Latitude, saved.Longitude));
                Assert.True(fineTuning.View<View>("footer").Shows("FavoriteDetailsButtonSave"));
                Screen.Tap(fineTuning.View<HeaderControl>("navigation").ButtonViews[0]);

                var overview = HomeScreen.OpenOverview();
                Assert.True(RunningApp.PumpUntil(() => overview.Shows("Kitchen")));

                Screen.Tap(HomeScreen.Footer(overview).ButtonViews[0]); // edit
                Screen.Tap(HomeScreen.Item(overview, "Kitchen"));
                var details = HomeScreen.Opens<FavoriteDetailsActivity>();
                var name = details.View<EditText>("featureNameEditText");
                // Tapping the name focuses it with the saved name, and the error label must lie
                // below it.
                Screen.Tap(name);
                Assert.Equal("Kitchen", name.Text);
                Assert.True(name.IsFocused);
                Assert.True(Views.Above(name, details.View<View>("errorLabelControl")));
                // A section header shows its icon, title and arrow side by side, each with a size, in the window.
                var header = new[] { "sectionIcon", "sectionTitle", "arrowContainer" }.Select(details.View<View>).ToList();
                Assert.All(header, v => Assert.True(v.Width > 0 && v.Height > 0 && Screen.InWindow(v, 0, 0) == Screen.InWindow(v, v.Width - 1, v.Height - 1)));
                // Zip pairs each header view with the next one, so the three must run left to
                // right.
                Assert.All(header.Zip(header.Skip(1)), h => Assert.True(Views.LeftOf(h.First, h.Second)));
                // The summary shows what the favourite holds: its sections one below another, its sliders with a width; a drag scrolls it.
                Screen.Tap(details.View<View>("expandable").Views<SectionHeaderView>().ElementAt(2));
                var summary = details.View<View>("expandable").Views<SummaryView>().Single();
                // Positions are only compared once the summary has a height and no layout is
                // pending.
                Assert.True(RunningApp.PumpUntil(() => summary.Height > 0 && !summary.IsLayoutRequested));
                var sections = new[] { "favoriteBasedOnTitle", "favoriteVolumeTitle", "favoriteHearingAidVolumeSlider", "favoriteSoundEnhancerTitle", "favoriteSoundEnhancerMultisliderView" }.Select(details.View<View>).ToList();
                Assert.All(sections.Zip(sections.Skip(1)), s => Assert.True(Views.Above(s.First, s.Second)));
                var sliders = new[] { sections[2], sections[4] }.SelectMany(s => s.Views<FavoriteDetailsSlider>()).ToList();
                Assert.All(sliders.Zip(sliders.Skip(1)), s => Assert.True(s.First.Width > 0 && Views.Above(s.First, s.Second)));
                var scroll = summary.Views<FavoriteDetailsSummaryScrollView>().Single();
                // The drag starts at 90% of the view's height and moves by half the height; the
                // scroll must then pass 40% of the height, e.g. more than 400 for a 1000-pixel
                // view.
                HomeScreen.Swipe(scroll, scroll.Width / 2f, 0.9f * scroll.Height, 0, -0.5f * scroll.Height);
                Assert.True(scroll.ScrollY > 0.4f * scroll.Height, $"{scroll.ScrollY}");
                // Renaming saves from the same details screen; the favourite keeps its Id, which
                // the check on GetFavorite below relies on.
                Save(Named("Cellar", details));
                Assert.True(RunningApp.PumpUntil(() => overview.Shows("Cellar")));
                Assert.Equal("Cellar", favorites.GetFavorite(saved.Id).FriendlyName);
                Screen.Tap(HomeScreen.Footer(overview).ButtonViews[0]); // done

                // Choosing a plain program leaves the favourite first, so applying the favourite
                // can then be seen.
                Screen.Tap(HomeScreen.Item(overview, "ProgramNameMusic"));
                Assert.True(RunningApp.PumpUntil(() => !programs.IsInFavorite));
                Screen.Tap(HomeScreen.Item(overview, "Cellar"));
                Assert.True(RunningApp.PumpUntil(() => programs.Favorite?.Id == saved.Id));
                // Applying the favourite puts both instruments on the program it was saved with,
                // P2.
                Assert.All(system.Instruments, hi => Assert.Equal(ProgramIndex.P2, hi.SelectedProgram.Index));

                Screen.Tap(HomeScreen.Footer(overview).ButtonViews[0]); // edit
                Screen.Tap(HomeScreen.Item(overview, "Cellar"));
                details = HomeScreen.Opens<FavoriteDetailsActivity>();
                Screen.Tap(details.View<FooterControl>("footer").ButtonViews[0]); // delete
                HomeScreen.TapDialogButton(1); // yes
                HomeScreen.Opens<Droid.MainActivity>();
                Assert.Null(favorites.GetFavorite(saved.Id));
                // Deleting the favourite also stops its geofence region, which is keyed by the
                // favourite's Id as a string.
                Assert.False(CrossGeofence.Current.Regions.ContainsKey(saved.Id.ToString()));
                Assert.True(RunningApp.PumpUntil(() => !overview.Shows("Cellar")));
                Screen.Tap(HomeScreen.Footer(overview).ButtonViews[0]); // done
            }
            finally
            {
                // Deletes by both names, the first and the renamed one, whichever a failed test
                // left behind.
                CleanUp(found, "Kitchen", "Cellar");
            }
        }

        [Fact]
        public void EnteringTheFavoritesPlaceAppliesIt()
        {
            Android.OS.Looper.PrepareMainLooper();
            var found = HomeScreen.ProgramOnInstruments;
            // The place the favourite will be saved at; reporting it again later counts as coming
            // back.
            Geolocation.Report(new Position(48.8566, 2.3522));
            try
            {
                HomeScreen.PressInstrumentsButton(ProgramIndex.P3);
                // The add button in the overview's footer opens empty favourite details for the
                // current program, P3.
                Screen.Tap(HomeScreen.Footer(HomeScreen.OpenOverview()).ButtonViews[1]); // add
                Save(Named("Garden", WithPlace(HomeScreen.Opens<FavoriteDetailsActivity>())));
                HomeScreen.Opens<Droid.MainActivity>();
                var saved = favorites.Favorites.Single(f => f.FriendlyName == "Garden");
                HomeScreen.CloseOverview();

                // The user walks off, changes program, turns the treble down, and comes back.
                CrossGeofence.ReportLocation(48.80, 2.30);
                // Some 7 km from the saved place, the phone is outside its region before the
                // program changes, so the return is seen as a switch back to P3.
                HomeScreen.PressInstrumentsButton(ProgramIndex.P2);
                var fineTuning = HomeScreen.OpenFineTuning();
                var treble = fineTuning.View<View>("gain_control").Views<GainSliderControl>().Last();
                Assert.True(RunningApp.PumpUntil(() => treble.Height > 0));
                // A touch three quarters of the way down the treble slider lowers treble below the
                // saved value, as the next assertion requires.
                HomeScreen.Touch(treble, 0, treble.Height * 3 / 4);
                Assert.All(system.Instruments, hi => Assert.True(hi.GainInfo.Treble < saved.GainInfoLeft.Treble));
                Screen.Tap(fineTuning.View<HeaderControl>("navigation").ButtonViews[0]);
                HomeScreen.Opens<Droid.MainActivity>();
                // Back at the saved place, the monitor reports an entry into the favourite's
                // region and the app applies the favourite.
                CrossGeofence.ReportLocation(48.8566, 2.3522);

                Assert.True(RunningApp.PumpUntil(() => programs.Favorite?.Id == saved.Id));
                Assert.All(system.Instruments, hi => Assert.Equal(ProgramIndex.P3, hi.SelectedProgram.Index));
                // Each side must get its own saved gains, left or right, so the treble lowered
                // above is undone.
                Assert.All(system.Instruments, hi => Assert.Equal(hi.Side == HearingInstrumentSide.Left ? saved.GainInfoLeft : saved.GainInfoRight, hi.GainInfo));
                // The fine tuning title then carries the favourite's name.
                Assert.True(HomeScreen.OpenFineTuning().View<View>("navigation").Shows("Garden"));
            }
            finally
            {
                CleanUp(found, "Garden");
            }
        }

        /// <summary>
        /// Opens the details' location section and turns its place on; the first time, the app asks whether
        /// favourites switch by themselves at their place, and the user keeps that on.
        /// </summary>
        private static FavoriteDetailsActivity WithPlace(FavoriteDetailsActivity details)
        {
            // The second section header opens the location section.
            Screen.Tap(details.View<View>("expandable").Views<SectionHeaderView>().ElementAt(1));
            var place = details.View<Switch>("locationSwitch");
            Assert.True(RunningApp.PumpUntil(() => place.Enabled));
            // Read before the tap: only if the persistence says this dialog was never shown does
            // the tap bring it up and need an answer.
            var asked = !Mvx.IoCProvider.Resolve<IPersistenceManager>().GetUserSettingAsBool("settings.auto.program.change.dialog.shown");
            Screen.Tap(place);
            if (asked)
                HomeScreen.TapDialogButton(1); // OK
            Assert.True(place.Checked);
            // The phone's position comes a moment later.
            Assert.True(RunningApp.PumpUntil(() => details.ViewModel.Sections.Select(s => s.SectionContentViewModel).OfType<ViewModels.Favorites.SectionLocationViewModel>().Single().FavoriteMapLocationViewModel.CurrentRegion != null));
            return details;
        }

        private static FavoriteDetailsActivity Named(string name, FavoriteDetailsActivity details)
        {
            // The text is set directly, without typing.
            details.View<EditText>("featureNameEditText").Text = name;
            return details;
        }

        private static void Save(FavoriteDetailsActivity details)
        {
            var save = details.View<HeaderControl>("header").ButtonViews[1];
            // The second header button saves; the test fails here if it is not enabled.
            Assert.True(save.Enabled);
            Screen.Tap(save);
            // Another screen being shown is how a finished save is recognised.
            Assert.True(RunningApp.PumpUntil(() => HomeScreen.Shown != details));
        }

        private void CleanUp(ProgramIndex found, params string[] names)
        {
            // Leaves any open screen and the overview first, so the program button is pressed from
            // the main screen.
            HomeScreen.BackToMain();
            HomeScreen.CloseOverview();
            // ToList copies the matches before deleting, so the deletions do not alter the
            // sequence being walked.
            foreach (var favorite in favorites.Favorites.Where(f => names.Contains(f.FriendlyName)).ToList())
                favorites.DeleteFavorite(favorite);
            HomeScreen.PressInstrumentsButton(found);
        }
    }
}
