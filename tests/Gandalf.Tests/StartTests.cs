using System;
using System.IO;
using System.Linq;
using Android.App;
using Android.OS;
using MvvmCross.Views;
using Xunit;

namespace Gandalf.Tests
{
    /// <summary>
    /// Starts the app once for the tests of its collection, as Android launches it: the application
    /// class, its OnCreate, the launcher activity; then pumps the main loop until the first screen shows.
    /// Each test first makes its thread the main loop's (<c>Looper.PrepareMainLooper</c>), so the app's
    /// async work it starts resumes on the main loop, not on the test runner's context, which would
    /// wait for it after the test.
    /// </summary>
    public sealed class RunningApp
    {
        public RunningApp()
        {
            Android.Content.Context.DataDirectory = Directory.CreateTempSubdirectory().FullName;
            Environment.SetEnvironmentVariable("CYVEZO_CLOUD_DATA", Path.Combine(Android.Content.Context.DataDirectory, "cloud"));
            Application.Start(typeof(Gandalf.Droid.GandalfApplication));
            ActivityThread.StartLauncherActivity(typeof(Gandalf.Droid.GandalfApplication).Assembly);
            PumpUntil(() => ActivityThread.Activities.LastOrDefault() is Gandalf.Droid.MainActivity);
            AnswerStartNotices();
        }

        /// <summary>The start's rules show their notices on the main screen, each answered by the user.</summary>
        public static void AnswerStartNotices()
        {
            var startup = MvvmCross.Mvx.IoCProvider.Resolve<Gandalf.Managers.IStartupManager>();
            Gandalf.Droid.Shared.Dialogs.GNDialogFragment answered = null;
            while (PumpUntil(() => !startup.IsRunning || (ShownDialog() ?? answered) != answered) && startup.IsRunning)
            {
                answered = ShownDialog();
                Screen.Tap(answered.View, answered.ViewModel.Buttons[0]);
            }
        }

        private static Gandalf.Droid.Shared.Dialogs.GNDialogFragment ShownDialog() =>
            ((AndroidX.Fragment.App.FragmentActivity)ActivityThread.Activities.Last()).SupportFragmentManager.Fragments
                .OfType<Gandalf.Droid.Shared.Dialogs.GNDialogFragment>().LastOrDefault(d => d.ViewModel != null);

        /// <summary>Runs the main loop until the condition holds or 90 seconds pass.</summary>
        public static bool PumpUntil(Func<bool> condition)
        {
            var deadline = DateTime.UtcNow.AddSeconds(90);
            while (!condition() && DateTime.UtcNow < deadline)
            {
                Looper.PumpMainLoop(TimeSpan.FromMilliseconds(100));
            }
            return condition();
        }
    }

    [CollectionDefinition(nameof(RunningApp))]
    public class RunningAppCollection : ICollectionFixture<RunningApp>
    {
    }

    [Collection(nameof(RunningApp))]
    public class StartTests
    {
        [Fact]
        public void AFreshStartWithoutADeviceShowsTheMainScreenOfTheDemoInstruments()
        {
            Android.OS.Looper.PrepareMainLooper();
            var main = Assert.IsType<Gandalf.Droid.MainActivity>(ActivityThread.Activities.Last());
            Assert.IsType<Gandalf.ViewModels.MainViewModel>(((IMvxView)main).ViewModel);
            Assert.True(MvvmCross.Mvx.IoCProvider.Resolve<CyveZo.App.Model.IHearingModel>().DemoMode);
        }
    }
}
