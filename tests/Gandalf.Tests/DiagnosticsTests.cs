/*
 * Checks end to end that the diagnostics shared from the More tab are a zip of the app's log file.
 * It turns file logging on through the configuration link, waits for the log to have content, taps
 * the menu row by its text, then reads the zip back through the content resolver from the chooser
 * intent the app fired. The finally block turns logging off by the same link, deletes the log
 * files and returns to the Home tab, so tests that follow in the RunningApp collection start from
 * the usual state.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using Android.App;
using Android.Content;
using Gandalf.Droid.Areas.Main;
using Gandalf.Droid.Areas.More;
using Gandalf.Droid.Shared.ViewControls.MenuList;
using Gandalf.Managers.LoggingManager;
using MvvmCross;
using MvvmCross.DroidX.RecyclerView;
using Xunit;

namespace Gandalf.Tests
{
    [Collection(nameof(RunningApp))]
    public class DiagnosticsTests
    {
        /// <summary>
        /// With the file log turned on by the configuration link, "Share App Diagnostics" on the More
        /// tab shares a zip that holds the log the app wrote.
        /// </summary>
        [Fact]
        public void SharedDiagnosticsHoldTheLogTheAppWrote()
        {
            Android.OS.Looper.PrepareMainLooper();
            // The last running activity is taken to be the main one; the cast throws if another
            // screen is on top.
            var main = (Gandalf.Droid.MainActivity)ActivityThread.Activities.Last();
            var logging = Mvx.IoCProvider.Resolve<ILoggingManager>();
            // Configure returns only once the splash screen is gone and the main activity is last
            // again, so the taps below reach the main screen.
            Configure("{\"LogToFile\":true,\"LogLevel\":\"Trace\"}");
            try
            {
                Screen.Tap(main.BottomMenu.PersonalTab);
                Screen.Tap(main.BottomMenu.MoreTab);
                // Single asserts that exactly one log file exists; its full path is the files
                // directory, then a folder named after LogType.Logs, then that file name.
                var log = Path.Combine(Application.Context.FilesDir.AbsolutePath, LogType.Logs.ToString(), logging.GetLogFiles(LogType.Logs).Single());
                Assert.True(RunningApp.PumpUntil(() => new FileInfo(log).Length > 0));

                // Each row's view holder carries the item view model it is bound to, which is how
                // the row is picked by its text rather than by its position.
                var menu = Views.Find<MenuListLayout>(main.SupportFragmentManager.Fragments.OfType<MoreFragment>().Single().View).Single();
                Screen.Tap(Enumerable.Range(0, menu.ChildCount).Select(menu.GetChildAt)
                    .Single(row => ((menu.GetChildViewHolder(row) as MvxRecyclerViewHolder)?.DataContext as Gandalf.MenuSimpleItemViewModel)?.Text?.Text == "Share App Diagnostics"));

                // The share goes out as a chooser intent wrapping the real share intent in
                // ExtraIntent; the zip's Uri sits in that inner intent's ExtraStream.
                var chooser = ActivityThread.ExternalIntents.Last();
                Assert.Equal(Intent.ActionChooser, chooser.Action);
                var share = (Intent)chooser.GetParcelableExtra(Intent.ExtraIntent);
                using var zip = new ZipArchive(Application.Context.ContentResolver.OpenInputStream((Android.Net.Uri)share.GetParcelableExtra(Intent.ExtraStream)));
                // The zip must hold exactly one entry, and it must bear the log file's name.
                var entry = zip.Entries.Single();
                Assert.Equal(Path.GetFileName(log), entry.Name);
                using var shared = new StreamReader(entry.Open());
                // Only the first 40 characters of the log on disk are compared, so text the app
                // appends after the zip was made does not matter; Substring throws if the log is
                // shorter than that.
                Assert.StartsWith(File.ReadAllText(log).Substring(0, 40), shared.ReadToEnd());
                // Removed so that a later test reading ExternalIntents.Last() does not find this
                // chooser.
                ActivityThread.ExternalIntents.Remove(chooser);
            }
            finally
            {
                Configure("{\"LogToFile\":false,\"LogLevel\":\"Off\"}");
                logging.ClearAllLogFiles(LogType.Logs);
                Screen.Tap(main.BottomMenu.HomeTab);
            }
        }

        /// <summary>Opens the configuration link, as support sends it, and goes back to the app.</summary>
        private static void Configure(string configuration)
        {
            // The configuration JSON is URL-encoded into the cfg query parameter of the link.
            var link = Android.Net.Uri.Parse("obrenixcfg://dk.galrolia.gandalf.bt.config/configuration?cfg=" + WebUtility.UrlEncode(configuration));
            var app = Application.Context;
            // Starting an activity from the application context needs NewTask; naming
            // SplashScreenActivity makes the link open there.
            app.StartActivity(new Intent(app, typeof(SplashScreenActivity)).SetAction(Intent.ActionView).SetData(link).AddFlags(ActivityFlags.NewTask));
            Assert.True(RunningApp.PumpUntil(() => ActivityThread.Activities.LastOrDefault() is SplashScreenActivity));
            var splash = ActivityThread.Activities.Last();
            splash.OnBackPressed();
            // Both conditions are needed: the splash screen destroyed and MainActivity last, so
            // callers continue on the main screen.
            Assert.True(RunningApp.PumpUntil(() => splash.IsDestroyed && ActivityThread.Activities.Last() is Gandalf.Droid.MainActivity));
        }
    }
}
