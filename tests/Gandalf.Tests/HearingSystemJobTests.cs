/*
 * Exercises Home's program switching, program renaming, smart buttons and favourites on the demo
 * instruments of the running app. Each test acts through the views as a user would, by taps,
 * touches and swipes. It then waits with RunningApp.PumpUntil until both instruments and every
 * Home view agree on the result, and Runs is that shared check. The finally blocks press the
 * program that was running when the test class was built and undo renames and added favourites, so
 * later tests in the collection start from the same state.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using CyveZo.App.Model;
using Gandalf.Droid.Areas.Home;
using Gandalf.Droid.Areas.Home.Cards;
using Gandalf.Droid.Areas.Home.Cards.SmartButtons;
using Gandalf.Droid.Areas.Home.ProgramOverview;
using Gandalf.Droid.Areas.Home.TopCarousel;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.Favorites;
using Gandalf.Home;
using Gandalf.Home.Program;
using Gandalf.Managers;
using MvvmCross;
using Xunit;

namespace Gandalf.Tests
{
    /// <summary>Program, smart button and favourite jobs on Home, on the demo instruments.</summary>
    [Collection(nameof(RunningApp))]
    public class HearingSystemJobTests
    {
        /// <summary>
        /// A property, so every read resolves the model again and sees the hearing system that is
        /// current at that moment.
        /// </summary>
        private static IHearingSystem system => Mvx.IoCProvider.Resolve<IHearingModel>().CurrentHearingSystem;
        private readonly IProgramManager programs = Mvx.IoCProvider.Resolve<IProgramManager>();
        private readonly IFavoriteManager favorites = Mvx.IoCProvider.Resolve<IFavoriteManager>();
        /// <summary>
        /// xUnit builds a new instance for each test, so this holds the program that was running
        /// before that test touched anything; the finally blocks press it again.
        /// </summary>
        private readonly ProgramIndex found = HomeScreen.ProgramOnInstruments;

        /// <summary>
        /// Each read looks up the HomeFragment again instead of keeping a view reference.
        /// </summary>
        private static View Home => Screen.Fragment<HomeFragment>().View;

        private static CardsViewPager Cards => Home.Views<CardsViewPager>().Single();

        /// <summary>
        /// Maps a program index to the name its carousel item shows, read through the item view
        /// models. First throws if no item has that index. HomeScreen.Item searches by this name,
        /// so a lookup by index still works after a rename.
        /// </summary>
        private static string NameOf(ProgramIndex index) =>
            Home.Views<TopCarouselLayout>().Single().Views<PresetItemControl>()
                .Select(item => (ProgramItemViewModel)item.DataContext).First(item => item.ProgramInformation.Index == (ushort)index).Name.InnerText;

        /// <summary>Both instruments run the program; the carousel, the card shown and the overview mark it.</summary>
        private void Runs(ProgramIndex index)
        {
            // Every instrument must report the index, not just one of them.
            Assert.True(RunningApp.PumpUntil(() => system.Instruments.All(hi => hi.SelectedProgram.Index == index)));
            // Reads the Selected flag of the item's view model rather than anything drawn.
            bool Marked(View root) => ((ProgramItemViewModel)HomeScreen.Item(root, NameOf(index)).DataContext).Selected;
            // the views follow through their own handlers of the switch
            Assert.True(RunningApp.PumpUntil(() => Marked(Home.Views<TopCarouselLayout>().Single()) && Marked(Home.Views<ProgramOverviewLayout>().Single())));
            // The card in the pager's selected view must show the same program; the card model
            // holds the index as a ushort, hence the cast.
            Assert.True(RunningApp.PumpUntil(() => ((CardViewModel)((CardView)Cards.Adapter.SelectedView).DataContext).ProgramInformation.Index == (ushort)index));
        }

        /// <summary>Each program item, UltraFocus's among them, and its icon are at least a finger's size (48 dp) high.</summary>
        private static void FingerSized(View root)
        {
            // 48 dp converted to pixels for this display; at a density of 2.75 that is 132 px.
            var finger = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 48, root.Resources.DisplayMetrics);
            HomeScreen.Item(root, Resources.Strings.ProgramNameBeastMode);
            // The failure message names the item that is too small and gives its size.
            Assert.All(root.Views<PresetItemControl>(), item =>
                Assert.True(item.Height >= finger && item.FindViewById(Droid.Resource.Id.gn_control_main_iconview).Height >= finger, $"{((ProgramItemViewModel)item.DataContext).Name.InnerText} is {item.Width}x{item.Height}"));
        }

        /// <summary>The Outdoor program's tinnitus mark has its size at its icon's top end, where the icon is cut; the items are one height.</summary>
        private static void TinnitusMarked(View root)
        {
            // The P4 item, found by its shown name, is the one that carries the tinnitus mark
            // checked here.
            var item = HomeScreen.Item(root, NameOf(ProgramIndex.P4));
            View mark = item.FindViewById(Droid.Resource.Id.gn_control_main_tsgiconview), icon = item.FindViewById(Droid.Resource.Id.gn_control_main_iconview);
            // Right edge in window coordinates, X plus width; X 300 and width 96 give 396.
            float Right(View v) => Screen.InWindow(v).X + v.Width;
            // Equal right edges and equal top Ys put the mark at the icon's top-right corner, and
            // the height check rules out a mark laid out at zero size.
            Assert.True(mark.Height > 0 && Right(mark) == Right(icon) && Screen.InWindow(mark).Y == Screen.InWindow(icon).Y, $"the mark is {mark.Width}x{mark.Height} at {Screen.InWindow(mark).X},{Screen.InWindow(mark).Y} in {item.Width}x{item.Height}");
            // Distinct collapsing to one height means the marked item is no taller or shorter than
            // the others.
            Assert.Single(root.Views<PresetItemControl>().Select(other => other.Height).Distinct());
        }

        /// <summary>The user waits for Home's disabled state to fade out once the instruments are connected.</summary>
        private static void HomeEnabled() =>
            Assert.True(RunningApp.PumpUntil(() => Home.Views<HomeDisableStateView>().Single().Visibility == ViewStates.Gone), "home stays disabled");

        /// <summary>
        /// Covers every way of switching in turn: carousel taps after swipes that alone switch
        /// nothing, touches and swipes beside or on the card, card swipes that must scroll the
        /// carousel, and a tap in the overview after pulls on its handle.
        /// </summary>
        [Fact]
        public void ACarouselItemCardSideTapsACardSwipeAndAnOverviewItemEachSwitchBothInstruments()
        {
            // Each test drives the app from its main thread, so the app's async handlers run on the main loop.
            Android.OS.Looper.PrepareMainLooper();
            try
            {
                // Starts on P1 so the first swipe and the BeastMode tap begin from a known
                // program.
                HomeScreen.PressInstrumentsButton(ProgramIndex.P1);
                HomeEnabled();
                var carousel = Home.Views<TopCarouselLayout>().Single();
                // Starts at 10% of the width and drags right by 80%; in a 1080 px carousel that
                // runs from 108 px to 972 px and brings the earlier items in.
                HomeScreen.Swipe(carousel, 0.1f * carousel.Width, carousel.Height / 2f, 0.8f * carousel.Width); // the programs left of the window in
                Assert.Equal(ProgramIndex.P1, HomeScreen.ProgramOnInstruments); // a swipe switches none
                var beastMode = HomeScreen.Item(carousel, NameOf(ProgramIndex.BTB));
                // An X between 0 and the width minus the item width means the item lies wholly
                // inside the carousel before the tap.
                Assert.InRange(Screen.InWindow(beastMode).X, 0, carousel.Width - beastMode.Width); // on screen by the drag alone
                Screen.Tap(beastMode);
                Runs(ProgramIndex.BTB);
                // Starts at 90% of the width and drags left by 80%; in a 1080 px carousel that
                // runs from 972 px to 108 px.
                HomeScreen.Swipe(carousel, 0.9f * carousel.Width, carousel.Height / 2f, -0.8f * carousel.Width); // and back
                Screen.Tap(HomeScreen.Item(carousel, NameOf(ProgramIndex.P3)));
                Runs(ProgramIndex.P3);

                var cards = Home.Views<CardsContainer>().Single();
                // Width minus 1 is the last pixel column inside the container. The touch there
                // steps one program forward, from P3 to P4.
                HomeScreen.Touch(cards, cards.Width - 1, Cards.Top + Cards.Height / 2f); // right of the card shown
                Runs(ProgramIndex.P4);
                // X 1 is just inside the left edge, so the touch steps one program back, from P4
                // to P3.
                HomeScreen.Touch(cards, 1, Cards.Top + Cards.Height / 2f); // left of it
                Runs(ProgramIndex.P3);
                // A drag that begins in the side area must still count as a swipe to the next
                // card, not as a tap on the side.
                HomeScreen.Swipe(cards, cards.Width - 1, Cards.Top + Cards.Height / 2f, -0.7f * Cards.Width); // begun right of the card, the next card in
                Runs(ProgramIndex.P4);
                HomeScreen.Touch(cards, 1, Cards.Top + Cards.Height / 2f);
                Runs(ProgramIndex.P3);
                // Starts from the middle and drags left by 70% of the card width; on a 900 px card
                // that is 630 px.
                HomeScreen.Swipe(cards, cards.Width / 2f, Cards.Top + Cards.Height / 2f, -0.7f * Cards.Width); // the next card in
                Runs(ProgramIndex.P4);
                // a card swipe to a program whose item lies outside the carousel's window brings the item in whole
                float Left(ProgramIndex index) => Screen.InWindow(HomeScreen.Item(carousel, NameOf(index))).X;
                // Whole needs the left edge at or after 0 and the right edge at or before the
                // carousel width; a left of 950 with a width of 200 in 1080 px fails.
                bool Whole(ProgramIndex index) => Left(index) >= 0 && Left(index) + HomeScreen.Item(carousel, NameOf(index)).Width <= carousel.Width;
                HomeScreen.Swipe(carousel, 0.1f * carousel.Width, carousel.Height / 2f, 0.8f * carousel.Width); // P3 out, right of the window
                // Waits for the scroll to settle before measuring, because positions move while it
                // flings. P3 must start out of view for the loop below to prove anything.
                Assert.True(RunningApp.PumpUntil(() => carousel.ScrollState == AndroidX.RecyclerView.Widget.RecyclerView.ScrollStateIdle) && !Whole(ProgramIndex.P3));
                // A dx of 0.7 swipes right to the card before, P3; a dx of -0.7 swipes left to the
                // next card, P4. Each switch must also bring its carousel item fully into view.
                foreach (var (dx, index) in new[] { (0.7f, ProgramIndex.P3), (-0.7f, ProgramIndex.P4) }) // the card before in, then the next
                {
                    HomeScreen.Swipe(cards, cards.Width / 2f, Cards.Top + Cards.Height / 2f, dx * Cards.Width);
                    Runs(index);
                    Assert.True(RunningApp.PumpUntil(() => Whole(index)), $"{index} lies at {Left(index)} in the {carousel.Width} px carousel");
                }

                // a pull on the handle that ends above the middle slides the overview back; one below it leaves it open
                var overview = Home.Views<ProgramOverviewLayout>().Single();
                var handle = Home.FindViewById(Droid.Resource.Id.dragbutton);
                // Pulls the handle down from its middle by 10% of Home's height.
                HomeScreen.Swipe(handle, handle.Width / 2f, handle.Height / 2f, 0, 0.1f * Home.Height, held: true);
                Assert.True(RunningApp.PumpUntil(() => overview.Visibility == ViewStates.Gone), "a short pull leaves the overview open");
                HomeScreen.Swipe(handle, handle.Width / 2f, handle.Height / 2f, 0, 0.5f * Home.Height, held: true);
                // A fixed 500 ms pump instead of PumpUntil, because the check is that the overview
                // stays open, and that state has no end to wait for.
                Android.OS.Looper.PumpMainLoop(System.TimeSpan.FromMilliseconds(500)); // its slide
                // A TranslationY above 0 means the overview rests lowered but still visible.
                Assert.True(overview.Visibility == ViewStates.Visible && overview.TranslationY > 0, $"a pull below the middle leaves the overview {overview.Visibility} at {overview.TranslationY}");
                FingerSized(overview);
                FingerSized(Home.Views<TopCarouselLayout>().Single());
                TinnitusMarked(overview);
                TinnitusMarked(Home.Views<TopCarouselLayout>().Single());
                Screen.Tap(HomeScreen.Item(overview, NameOf(ProgramIndex.P2)));
                Runs(ProgramIndex.P2);
            }
            finally
            {
                // Runs even after a failed assert, so the next test doesn't start with the
                // overview open or on another program.
                HomeScreen.CloseOverview();
                HomeScreen.PressInstrumentsButton(found);
            }
        }

        /// <summary>Outside demo mode, once the instruments have gone through every program and back, a swipe on the cards still switches both.</summary>
        [Fact]
        public void OutsideDemoModeACardSwipeSwitchesBothInstrumentsAfterEveryProgram()
        {
            // Pairing lasts only for the using scope.
            using var paired = new PairedDemoInstruments();
            // The programs in carousel order, read from the item view models, so the test follows
            // whatever the paired instruments offer.
            var shown = Home.Views<TopCarouselLayout>().Single().Views<PresetItemControl>().Select(item => (ProgramIndex)((ProgramItemViewModel)item.DataContext).ProgramInformation.Index).ToList();
            // Presses each program and then the first again, for example P1, P2, P3, P4, P1, so
            // the instruments end on shown[0].
            foreach (var index in shown.Append(shown[0]))
                HomeScreen.PressInstrumentsButton(index);
            var cards = Home.Views<CardsContainer>().Single();
            // A pager of zero height would leave the swipe nothing to land on, so the height is
            // checked first.
            Assert.True(Cards.Height > 0, $"the cards are {Cards.Height} px high");
            HomeScreen.Swipe(cards, cards.Width / 2f, Cards.Top + Cards.Height / 2f, -0.7f * Cards.Width);
            // A left swipe from the first program moves to the second in carousel order.
            Runs(shown[1]);
        }

        [Fact]
        public void AProgramRenamedFromTheOverviewShowsItsNameOnHome()
        {
            Android.OS.Looper.PrepareMainLooper();
            // The current name is kept so that the finally block can write it back to both
            // instruments.
            var name = NameOf(ProgramIndex.P2);
            var overview = HomeScreen.OpenOverview();
            try
            {
                // The footer's first button toggles edit mode; the same button is tapped again
                // below as done.
                Screen.Tap(HomeScreen.Footer(overview).ButtonViews[0]); // edit
                Screen.Tap(HomeScreen.Item(overview, name));
                var edit = HomeScreen.Opens<EditProgramActivity>();
                var text = edit.View<EditText>("txtEdit");
                var save = edit.View<HeaderControl>("editProgramHC").ButtonViews[1];
                Screen.Tap(text);
                Assert.True(text.IsFocused, "a touch does not focus the name field");
                // The text is set directly; an empty name must leave save disabled.
                text.Text = "";
                Assert.False(save.Enabled);
                text.Text = "Kitchen";
                Screen.Tap(save);
                // Saving closes the edit activity and returns to the main activity.
                HomeScreen.Opens<Droid.MainActivity>();

                // The new name must reach program P2 on every instrument, not only the views.
                Assert.All(system.Instruments, hi => Assert.Equal("Kitchen", hi.GetProgramForIndex(ProgramIndex.P2).Name));
                Assert.True(RunningApp.PumpUntil(() => overview.Shows("Kitchen") && Home.Views<TopCarouselLayout>().Single().Shows("Kitchen")));
                Screen.Tap(HomeScreen.Footer(overview).ButtonViews[0]); // done
            }
            finally
            {
                HomeScreen.BackToMain();
                HomeScreen.CloseOverview();
                // Names are reset on the instrument objects directly, so the cleanup needs no UI.
                foreach (var hi in system.Instruments)
                    hi.GetProgramForIndex(ProgramIndex.P2).Name = name;
            }
        }

        [Fact]
        public void ASmartButtonOnTheCardAppliesItsPresetToBothInstruments()
        {
            Android.OS.Looper.PrepareMainLooper();
            try
            {
                HomeScreen.PressInstrumentsButton(ProgramIndex.P3);
                HomeEnabled();
                // The smart buttons of the selected card; exactly two of them must be visible.
                var buttons = Cards.Adapter.SelectedView.Views<SmartButtonItemView>().ToList();
                Assert.Equal(2, buttons.Count(b => b.Visibility == ViewStates.Visible));
                Screen.Tap(buttons[0]); // bass boost
                // Waits until every instrument's bass has the preset's value.
                Assert.True(RunningApp.PumpUntil(() => system.Instruments.All(hi => hi.GainInfo.Bass == 4)));
                Assert.True(buttons[0].Selected);
                // The background is a state list drawable, and in the selected state its current
                // drawable is a bitmap.
                Assert.IsType<BitmapDrawable>(((StateListDrawable)buttons[0].Background).CurrentDrawable); // drawn in its selected colour
                Screen.Tap(buttons[0]); // undone
                // A second tap clears the preset, bringing bass back to 0 on both instruments.
                Assert.True(RunningApp.PumpUntil(() => system.Instruments.All(hi => hi.GainInfo.Bass == 0)));
            }
            finally
            {
                HomeScreen.PressInstrumentsButton(found);
            }
        }

        [Fact]
        public void NoFavoriteIsAddedBeyondTheMaximum()
        {
            Android.OS.Looper.PrepareMainLooper();
            HomeScreen.PressInstrumentsButton(ProgramIndex.P2);
            var added = new List<Favorite>();
            try
            {
                // Fills the free slots one by one; the cap of 100 ends the loop even if
                // FavoritesFreeSlots never turns false.
                while (favorites.FavoritesFreeSlots() && added.Count < 100)
                {
                    Assert.Equal(AddFavoriteEnumStatus.IsPossible, favorites.CanAddFavorite());
                    var snapshot = favorites.CreateFavoriteSnapShotFromHI();
                    snapshot.FriendlyName = "Place " + added.Count;
                    added.Add(favorites.AddFavorite(snapshot));
                }
                // At least one favourite must have fit, or the limit checks below would prove
                // nothing.
                Assert.NotEmpty(added);
                Assert.Equal(AddFavoriteEnumStatus.MaximumNumberExceeded, favorites.CanAddFavorite());
                var extra = favorites.CreateFavoriteSnapShotFromHI();
                extra.FriendlyName = "One too many";
                // Past the limit AddFavorite throws instead of returning, so extra is never added
                // and needs no cleanup.
                Assert.Throws<MaxNumberOfFavoritesException>(() => favorites.AddFavorite(extra));
            }
            finally
            {
                // Deletes exactly the favourites this test added and leaves any earlier ones in
                // place.
                added.ForEach(favorites.DeleteFavorite);
            }
        }
    }
}
