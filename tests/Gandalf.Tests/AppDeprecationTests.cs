using System.Linq;
using Android.App;
using Android.Content;
using Android.Widget;
using CyveZo.App.Model;
using Gandalf.Brands;
using Gandalf.Droid;
using Gandalf.Managers;
using Gandalf.Terms;
using MvvmCross;
using Xunit;

namespace Gandalf.Tests
{
    [Collection(nameof(RunningApp))]
    public class AppDeprecationTests
    {
        /// <summary>
        /// With the brand's app deprecated in favour of its successor, the start's deprecation rule shows
        /// its notice; Download opens the successor's page in the store (it is not installed) and takes
        /// the app back to its start: the welcome screen outside demo mode.
        /// </summary>
        [Fact]
        public void TheDeprecationNoticesDownloadOpensTheSuccessorsStoreLink()
        {
            Android.OS.Looper.PrepareMainLooper();
            var brand = CommonCheckerJSON.CommonBrandData;
            var (deprecated, specialization) = (brand.IsAppDeprecated, brand.OptionalAppIsDeprecatedSpecializationName);
            var hearingModel = Mvx.IoCProvider.Resolve<IHearingModel>();
            Mvx.IoCProvider.Resolve<ITermsManager>().AcceptTerms();
            try
            {
                (brand.IsAppDeprecated, brand.OptionalAppIsDeprecatedSpecializationName) = (true, "ElvoTor");
                var started = ActivityThread.ExternalIntents.Count;

                _ = Mvx.IoCProvider.Resolve<IStartupManager>().Start();
                Assert.True(RunningApp.PumpUntil(() => ShownScreen.Shows("New App Available")));
                // Read as on a phone: the title a text's height (14sp at least), the long message wrapped on lines within the screen.
                var notice = Screen.Dialog().View;
                var (title, message) = (notice.FindViewById<TextView>(Resource.Id.TitleTextView), notice.FindViewById<TextView>(Resource.Id.MessageTextView));
                Assert.True(RunningApp.PumpUntil(() => !notice.IsLayoutRequested && message.Height > 0));
                var screen = notice.Resources.DisplayMetrics;
                Assert.True(title.Height >= 14 * screen.ScaledDensity, $"title {title.Height} px high");
                Assert.True(message.Height >= 2 * message.TextSize && Screen.InWindow(message).X + message.Width <= screen.WidthPixels,
                    $"message {message.Width}x{message.Height} at {Screen.InWindow(message).X}, text size {message.TextSize}");
                ShownScreen.Tap("Download");

                var store = Assert.Single(ActivityThread.ExternalIntents.Skip(started));
                Assert.Equal((Intent.ActionView, "market://details?id=com.example.proapp"), (store.Action, store.Data.ToString()));
                Assert.True(RunningApp.PumpUntil(() => ShownScreen.Top is Gandalf.Droid.Areas.Main.WelcomeScreenActivity && !hearingModel.DemoMode));
            }
            finally
            {
                (brand.IsAppDeprecated, brand.OptionalAppIsDeprecatedSpecializationName) = (deprecated, specialization);
                Mvx.IoCProvider.Resolve<ITermsManager>().DeclineTerms();
            }

            // Back to demo mode from the welcome screen.
            ShownScreen.Tap(global::Resources.Strings.WelcomeSecondaryLink);
            Assert.True(RunningApp.PumpUntil(() => ShownScreen.Top is Gandalf.Droid.MainActivity && hearingModel.DemoMode));
            RunningApp.AnswerStartNotices();
        }
    }
}
