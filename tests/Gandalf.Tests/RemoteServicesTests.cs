/*
 * Runs the net-promoter survey end to end in the live app. It backdates the stored survey
 * timestamp so a fresh start finds the survey due, then answers the score, reason and free-text
 * dialogs by tapping their views. A second start then brings the store rating. The test checks
 * what the Firebase tracker recorded and what persistence holds. The helpers find the live dialog
 * fragment of a type in the last activity, click buttons by label, and reach the tracker through a
 * private field by reflection. The finally block dismisses any survey still open, resets survey
 * and rating state and withdraws consent, so later tests in the collection start clean.
 */
using System;
using System.Globalization;
using System.Linq;
using Android.App;
using Android.Widget;
using CloudStandIn;
using CyveZo.App.Analytics.Firebase.Droid.Tracking;
using CyveZo.App.Cloud;
using CyveZo.App.Model.Consent;
using CyveZo.App.Tracking;
using Gandalf.Droid.Areas.Base;
using Gandalf.Droid.Areas.NPS;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.Managers;
using Gandalf.Managers.NPSManager;
using MvvmCross;
using Persistence;
using Xunit;

namespace Gandalf.Tests
{
    /// <summary>
    /// Tests in the same xUnit collection never run in parallel, so this class and the other
    /// RunningApp tests take turns on the one app instance.
    /// </summary>
    [Collection(nameof(RunningApp))]
    public class RemoteServicesTests
    {
        /// <summary>
        /// Outside demo mode, with the cloud services and analytics consented, the survey comes by its
        /// rule 30 days after the app first checked; the score from its bar, a reason and a text reach
        /// the tracker, and after the high score the next start brings the store rating, once.
        /// </summary>
        [Fact]
        public void TheSurveyComesByItsRuleAndAHighScoreBringsTheStoreRating()
        {
            Android.OS.Looper.PrepareMainLooper();
            var persistence = Mvx.IoCProvider.Resolve<IPersistenceManager>();
            var rating = Mvx.IoCProvider.Resolve<IAppRatingManager>();
            // Resolved before the try so the finally block can still withdraw consent with it.
            var consent = Mvx.IoCProvider.Resolve<ICloudManager>().Consent;
            // The using declaration disposes this at the end of the method, after the finally
            // block has run.
            using var paired = new PairedDemoInstruments();
            try
            {
                var startup = Mvx.IoCProvider.Resolve<IStartupManager>();
                // Waits for the app's own startup to finish first, so the start further down is
                // the one that checks the survey rule.
                Assert.True(RunningApp.PumpUntil(() => !startup.IsRunning));
                ConsentTests.GiveConsent();
                Screen.Tap(Screen.Main.BottomMenu.HomeTab); // the survey is offered on Home
                // Stored as an invariant-culture string 31 days back, one day past the 30-day
                // rule, so the next start finds the survey due.
                persistence.SetUserSetting("settings.npsscore.timestamp", DateTime.UtcNow.AddDays(-31).ToString(CultureInfo.InvariantCulture));
                // The returned task is discarded and progress is followed by polling IsRunning,
                // because the start waits on the dialogs answered below.
                _ = startup.Start();

                var score = Shown<NPSRatingDialogFragment>();
                // Taps the dialog's only seek bar at 0.9 of its extent; the tracked score asserted
                // later is 9.
                Screen.Tap(Views.Find<SeekBar>(score.View).Single(), 0.9f);
                Click(score.View, "EntryflowButtonContinue");
                var reasons = Shown<NPSRatingDetailsDialogFragment>();
                var reason = Views.Find<GNCheckbox>(reasons.View).First();
                Screen.Tap(reason);
                var box = Views.Find<ImageView>(reason).Single(); // the reason's tick box shows ticked, with its size, on screen
                // A null drawable keeps the poll waiting instead of throwing, until the checked
                // icon's resource id appears.
                Assert.True(RunningApp.PumpUntil(() => box.Drawable?.ResourceId == Droid.Resource.Drawable.icon_checkbox_checked), "the reason shows no tick");
                Assert.True(box.Width > 0, $"the tick box is {box.Width}x{box.Height}");
                Screen.InWindow(box, box.Width - 1, box.Height - 1);
                Click(reasons.View, "EntryflowButtonContinue");
                var text = Shown<NPSFreeTextDialogFragment>();
                Views.Find<EditText>(text.View).Single().Text = "Clear sound";
                // The free-text page is submitted with its own button, not the continue button
                // used on the two pages before it.
                Click(text.View, "ViewAlertsNPSButton2");
                Assert.True(RunningApp.PumpUntil(() => !startup.IsRunning));
                // The next start offers the store rating.
                _ = startup.Start();
                // Both conditions must hold together, so a start that has set the flag but is
                // still running keeps the wait going.
                Assert.True(RunningApp.PumpUntil(() => persistence.GetUserSettingAsBool("settings.storerating.shown") && !startup.IsRunning));

                // Takes the last NPSScore event, so an earlier event of that name in the same
                // session cannot satisfy the check.
                var tracked = Analytics().Events.Last(e => e.Name == "NPSScore").Data;
                // The three tracked fields are compared as one tuple; the score is tracked as the
                // string "9".
                Assert.Equal(("9", "Clear sound", "UserAccepted"), (tracked["NPSScore"], tracked["NPSFreeText"], tracked["NPSUserDecision"]));
                Assert.Equal(9, persistence.GetUserSettingAsInt("settings.npsscore.NPSscore"));
                // Once the rating has been shown, the manager reports it can no longer be shown.
                Assert.False(rating.CanShowStoreRating());
                // Activities that are finishing or destroyed are skipped, so the app must really
                // be back on MainActivity.
                Assert.IsType<Gandalf.Droid.MainActivity>(ActivityThread.Activities.Last(a => !a.IsFinishing && !a.IsDestroyed));
            }
            finally
            {
                // A survey left open is left with its "back" and "not now" buttons.
                for (var open = ShownSurvey(); open != null; open = ShownSurvey())
                {
                    // Each pass waits until another survey or none is on top; the loop ends once
                    // no live fragment carries a survey view model.
                    open.SecondaryAction.Click.Execute(null);
                    // The result is not asserted, so the rest of the cleanup still runs if this
                    // wait times out.
                    RunningApp.PumpUntil(() => ShownSurvey() != open);
                }
                RunningApp.PumpUntil(() => !Mvx.IoCProvider.Resolve<IStartupManager>().IsRunning);
                Mvx.IoCProvider.Resolve<INPSManager>().ResetNPSValues();
                rating.ResetStoreRating();
                Answer(consent, ConsentResult.Withdrawn);
            }
        }

        /// <summary>The user's answer to every item of the professional's consent document (the analytics among them).</summary>
        private static void Answer(ICloudConsent consent, ConsentResult result)
        {
            Cloud.ConsentDocument();
            var document = Cloud.Await(consent.GetLatestConsentAsync(null, null));
            var response = new ConsentResponse { ConsentInfo = document, ConsentResult = result };
            // Every checkbox is marked accepted whatever result is passed, so a Withdrawn answer
            // differs from an acceptance only in ConsentResult.
            foreach (var checkbox in document.Checkboxes)
                response.StepStates[checkbox] = CyveZo.App.Model.ConsentStepState.Accepted;
            Cloud.Await(consent.SubmitConsent(response));
        }

        /// <summary>
        /// Uses the activity that is last when called, waits for a fragment of type T that is added
        /// and not being removed, and fails with the type's name if none comes; Single throws if
        /// two are live.
        /// </summary>
        private static T Shown<T>() where T : AndroidX.Fragment.App.Fragment
        {
            var main = (AndroidX.Fragment.App.FragmentActivity)ActivityThread.Activities.Last();
            Assert.True(RunningApp.PumpUntil(() => main.SupportFragmentManager.Fragments.OfType<T>().Any(f => f.IsAdded && !f.IsRemoving)), typeof(T).Name);
            return main.SupportFragmentManager.Fragments.OfType<T>().Single(f => f.IsAdded && !f.IsRemoving);
        }

        /// <summary>
        /// Gives the view model of the last live fragment whose view model is a survey, or null;
        /// the cleanup loop compares these by reference.
        /// </summary>
        private static Gandalf.ViewModels.NPS.NPSBaseDialogViewModel ShownSurvey() =>
            ((AndroidX.Fragment.App.FragmentActivity)ActivityThread.Activities.Last()).SupportFragmentManager.Fragments
                .Where(f => f.IsAdded && !f.IsRemoving).OfType<MvvmCross.Views.IMvxView>().Select(f => f.ViewModel).OfType<Gandalf.ViewModels.NPS.NPSBaseDialogViewModel>().LastOrDefault();

        /// <summary>
        /// Single throws if no button, or more than one, in the dialog carries the label among its
        /// texts.
        /// </summary>
        private static void Click(Android.Views.View dialog, string label) =>
            Screen.Tap(Views.Find<ButtonControl>(dialog).Single(b => Views.Texts(b).Contains(label)));

        /// <summary>The analytics service the app's tracker sends to.</summary>
        private static DroidFirebaseTracker Analytics()
        {
            var multi = Mvx.IoCProvider.Resolve<IMultiTracker>();
            // GetField returns null if the private _trackers field is not found, and the GetValue
            // call then throws.
            var trackers = (System.Collections.IEnumerable)multi.GetType().GetField("_trackers", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(multi);
            return trackers.OfType<DroidFirebaseTracker>().Single();
        }
    }
}
