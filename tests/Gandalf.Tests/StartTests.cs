using System;
using System.IO;
using System.Linq;
using Android.App;
using Android.OS;
using MvvmCross.Views;
using Xunit;

namespace Gandalf.Tests
{
    public class StartTests
    {
        [Fact]
        public void AFreshStartShowsTheEntryFlowsWelcomeScreen()
        {
            // As Android launches the app: the application class, its OnCreate, the launcher activity.
            Android.Content.Context.DataDirectory = Directory.CreateTempSubdirectory().FullName;
            Application.Start(typeof(Gandalf.Droid.GandalfApplication));
            ActivityThread.StartLauncherActivity(typeof(Gandalf.Droid.GandalfApplication).Assembly);

            var deadline = DateTime.UtcNow.AddSeconds(30);
            while (DateTime.UtcNow < deadline && !(ActivityThread.Activities.LastOrDefault() is Gandalf.Droid.Areas.Main.WelcomeScreenActivity))
            {
                Looper.PumpMainLoop(TimeSpan.FromMilliseconds(100));
            }

            var welcome = Assert.IsType<Gandalf.Droid.Areas.Main.WelcomeScreenActivity>(ActivityThread.Activities.Last());
            Assert.IsType<Gandalf.ViewModels.Welcome.CyvezoWelcomeViewModel>(((IMvxView)welcome).ViewModel);
        }
    }
}
