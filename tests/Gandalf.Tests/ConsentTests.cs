using System.Collections.Generic;
using System.Linq;
using Android.App;
using Gandalf.Consent.ViewModels;
using Gandalf.Droid.Areas.Consent;
using Gandalf.Droid.Areas.More.Consent;
using Gandalf.Managers.NPSManager;
using Gandalf.ViewModels;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Pages;
using Gandalf.ViewModels.OpenTok;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using Xunit;

namespace Gandalf.Tests
{
    [Collection(nameof(RunningApp))]
    public class ConsentTests
    {
        /// <summary>
        /// Outside demo mode without consent, the Personal tab offers "Activate" and shows no live
        /// assistance, and the NPS survey is not offered. The user activates and goes through the
        /// wizard (start, the declaration, one step per item agreed, the thank-you dialog): the
        /// cloud holds the answers, live assistance shows, and the overview lists each item as given. There the user
        /// changes the country: found by typing in the search field, picked from its row.
        /// </summary>
        [Fact]
        public void ConsentGivenThroughItsWizardReachesTheCloudAndShowsInTheOverview()
        {
            using var paired = new PairedDemoInstruments();
            Cloud.ConsentDocument();
            var settings = Cloud.Backend.Settings;
            settings.TeleAudiologyEnabled = true;
            Cloud.Backend.Settings = settings;
            var shown = new List<IMvxViewModel>();
            var navigation = Mvx.IoCProvider.Resolve<IMvxNavigationService>();
            AfterNavigateEventHandler record = (sender, e) => shown.Add(e.ViewModel);
            navigation.DidNavigate += record;
            try
            {
                // The survey was never answered, and a month has passed since it was first due.
                Mvx.IoCProvider.Resolve<INPSManager>().ResetNPSValues();
                Mvx.IoCProvider.Resolve<Persistence.IPersistenceManager>().SetUserSetting("settings.npsscore.timestamp", System.DateTime.UtcNow.AddDays(-31).ToString(System.Globalization.CultureInfo.InvariantCulture));
                var personal = ((MainViewModel)((IMvxView)ActivityThread.Activities.Last()).ViewModel).Personal;
                personal.UpdateMenu();
                Assert.DoesNotContain(personal.Menu.Groups.SelectMany(g => g.Items), i => i.DestinationViewModelType == typeof(LiveAssistanceChecklistViewModel));
                Assert.False(Mvx.IoCProvider.Resolve<INPSManager>().CanStartNPSFlow());

                // The launch page's Cancel leaves the wizard with nothing given.
                var answers = Cloud.Backend.GetConsentAnswers(Cloud.Manager.MobileDeviceId).Count;
                var launch = Activate();
                Tap(launch.Header.ButtonList.Single(b => b.ButtonType == ToolbarButtonType.Cancel));
                Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.Last() is Gandalf.Droid.MainActivity));
                Assert.Equal(answers, Cloud.Backend.GetConsentAnswers(Cloud.Manager.MobileDeviceId).Count);

                launch = Activate();
                Tap(launch.Footer.ButtonList.Single(b => b.Label?.Text?.UITestID == "ConsentPopupToolbarItemStart"));
                var declaration = Page<ConsentDeclarationViewModel>();
                Tap(declaration.Footer.ButtonList.Single(b => b.Label?.Text?.UITestID == "ConsentPopupToolbarItemNext"));
                var step = Page<ConsentStepViewModel>();
                var dots = Screen.Find<Gandalf.Droid.Shared.ViewControls.WizardStatusControl>(ActivityThread.Activities.Last().Window.DecorView);
                Assert.True(RunningApp.PumpUntil(() => dots.ChildCount > 1 && dots.GetChildAt(dots.ChildCount - 1).Height > 1)); // the wizard's step dots
                var agree = step.Footer.ButtonList.Single(b => b.Label?.Text?.UITestID == "ConsentPopupToolbarItemAgree");
                for (var i = 0; i < 3; i++)
                    Tap(agree);
                ConsentDialogViewModel thanks = null;
                Assert.True(RunningApp.PumpUntil(() => (thanks = Shown<ConsentDialogFragment>()?.ViewModel)?.TitleViewModel.Text.UITestID == "ConsentPopupTitleThankYou"));
                Tap(thanks.Buttons.Single());
                Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.Last() is Gandalf.Droid.MainActivity));

                var answer = Cloud.Backend.GetLatestConsentAnswer(Cloud.Manager.MobileDeviceId);
                Assert.Equal(new[] { "terms", "services", "analytics" }, answer.AcceptedCheckboxIds);
                Assert.True(Cloud.Manager.Consent.IsRFUConsentGiven);
                personal.UpdateMenu();
                Assert.Contains(personal.Menu.Groups.SelectMany(g => g.Items), i => i.DestinationViewModelType == typeof(LiveAssistanceChecklistViewModel));
                Screen.Tap(Screen.Main.BottomMenu.HomeTab); // the survey is offered on Home
                Assert.True(Mvx.IoCProvider.Resolve<INPSManager>().CanStartNPSFlow());

                Screen.Tap(Screen.Main.BottomMenu.MoreTab);
                Screen.TapMenuItem<Gandalf.Droid.Areas.More.MoreFragment>(Screen.Main, "MoreGeneralLegalInformationText");
                Screen.TapMenuItem<ConsentLegalFragment>(Screen.Main, "MoreGeneralLegalSubmenuConsentText");
                var overview = (ConsentOverviewViewModel)null;
                Assert.True(RunningApp.PumpUntil(() => (overview = Shown<ConsentOverviewFragment>()?.ViewModel)?.Menu != null));
                var items = overview.Menu.Groups.SelectMany(g => g.Items).OfType<MenuItemCheckboxViewModel>().Skip(1).ToList();
                Assert.Equal(new[] { "Terms", "Services", "Analytics" }, items.Select(i => i.Text.Text));
                Assert.All(items, i => Assert.Same(ConsentOverviewViewModel.SelectedIcon, i.Icon));

                // The country: its row, Continue, a drag on the list (it scrolls, no country picked), a country found by typing
                // its first letters in the search field and picked by its row, Yes.
                Screen.TapMenuItem<ConsentOverviewFragment>(Screen.Main, "MoreAdvancedListItemCountry");
                HomeScreen.TapDialogButton(1);
                var countries = Screen.Shown<Gandalf.Droid.Areas.More.CountrySelectionFragment>().View;
                var list = Screen.Find<Android.Widget.ListView>(countries);
                Assert.True(RunningApp.PumpUntil(() => list.Height > 0 && list.ChildCount > 0 && !list.IsLayoutRequested && HomeScreen.Dialog() == null));
                var first = list.GetChildAt(0);
                HomeScreen.Swipe(list, list.Width / 2f, 0.75f * list.Height, 0, -0.5f * list.Height);
                RunningApp.PumpUntil(() => first.Top < 0 || HomeScreen.Dialog() != null);
                Assert.Null(HomeScreen.Dialog());
                Assert.True(first.Top < -0.4f * list.Height, $"the first row at {first.Top} after a drag of {0.5f * list.Height}");
                var search = Screen.Find<Android.Widget.EditText>(countries);
                var locale = Mvx.IoCProvider.Resolve<CyveZo.App.Model.Managers.IDeviceLocaleManager>();
                Screen.Tap(search);
                search.Text = "Ger"; // typed
                Android.Widget.TextView row = null;
                Assert.True(RunningApp.PumpUntil(() => (row = Screen.All<Android.Widget.TextView>(countries).SingleOrDefault(t => t.Text == "Germany")) != null));
                Screen.Tap(row);
                HomeScreen.TapDialogButton(1);
                Assert.True(RunningApp.PumpUntil(() => Shown<Gandalf.Droid.Areas.More.CountrySelectionFragment>() == null));
                Assert.Equal("DE", locale.CountryCodeUser);
                Tap(overview.Header.ButtonList.Last(b => b.ButtonType == ToolbarButtonType.Navigation)); // back (the overview's view, made again, added another on top)
                Assert.True(RunningApp.PumpUntil(() => Shown<ConsentOverviewFragment>() == null));

                PageViewModelBase Activate()
                {
                    Screen.Tap(Screen.Main.BottomMenu.PersonalTab);
                    var list = Screen.Find<Gandalf.Droid.Shared.ViewControls.MenuList.MenuListLayout>(Screen.Fragment<Gandalf.Droid.Areas.Personal.PersonalFragment>().View);
                    var item = personal.Menu.Groups.SelectMany(g => g.Items).OfType<CommandMenuItemViewModel>().Single(i => i.Text.UITestID == "MyCyveZoActivateCyveZoAssist");
                    Screen.Tap(list.GetChildAt(Enumerable.Range(0, list.ChildCount).Single(i => ((MvvmCross.DroidX.RecyclerView.MvxRecyclerAdapter)list.Adapter).GetItem(i) == item)));
                    Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.Last() is LaunchConsentActivity));
                    return (PageViewModelBase)((IMvxView)ActivityThread.Activities.Last()).ViewModel;
                }
            }
            finally
            {
                navigation.DidNavigate -= record;
                Mvx.IoCProvider.Resolve<INPSManager>().ResetNPSValues();
                settings.TeleAudiologyEnabled = false;
                Cloud.Backend.Settings = settings;
            }

            T Page<T>() where T : PageViewModelBase =>
                RunningApp.PumpUntil(() => shown.LastOrDefault() is T page && Shown<MvvmCross.Platforms.Android.Views.Fragments.MvxFragment>()?.ViewModel == page)
                    ? (T)shown.Last() : throw new Xunit.Sdk.XunitException($"no {typeof(T).Name} shown after {string.Join(", ", shown)}");
        }

        /// <summary>The user gives consent by touch: Personal's Activate row, Start, Next, Agree to each item, then the
        /// thank-you dialog's button (the cloud holds the consent document, as the professional's side); once given in a
        /// run, it stays given.</summary>
        internal static void GiveConsent()
        {
            if (Cloud.Manager.Consent.CloudAvailability.IsRosAvailable == true)
                return;
            Cloud.ConsentDocument();
            Screen.TapPersonalMenuItem("MyCyveZoActivateCyveZoAssist");
            foreach (var label in new[] { "ConsentPopupToolbarItemStart", "ConsentPopupToolbarItemNext", "ConsentPopupToolbarItemAgree", "ConsentPopupToolbarItemAgree", "ConsentPopupToolbarItemAgree" })
            {
                ButtonViewModel button = null;
                Assert.True(RunningApp.PumpUntil(() => (button = ShownButtons.Shown().OfType<Gandalf.Droid.Shared.ViewControls.ButtonControl>().Select(b => b.DataContext).OfType<ButtonViewModel>().LastOrDefault(b => b.Label?.Text?.UITestID == label)) != null), $"no {label}");
                Tap(button);
            }
            ConsentDialogViewModel thanks = null;
            Assert.True(RunningApp.PumpUntil(() => (thanks = Shown<ConsentDialogFragment>()?.ViewModel)?.TitleViewModel.Text.UITestID == "ConsentPopupTitleThankYou"));
            Tap(thanks.Buttons.Single());
            Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.Last() is Gandalf.Droid.MainActivity && Cloud.Manager.Consent.CloudAvailability.IsRosAvailable == true));
        }

        /// <summary>The user taps the button that shows the button model on the top screen or its dialog.</summary>
        private static void Tap(ButtonViewModel button) => ShownButtons.Tap(button);

        private static T Shown<T>() where T : AndroidX.Fragment.App.Fragment =>
            (ActivityThread.Activities.Last() as AndroidX.Fragment.App.FragmentActivity)?.SupportFragmentManager.Fragments.OfType<T>().LastOrDefault();
    }
}
