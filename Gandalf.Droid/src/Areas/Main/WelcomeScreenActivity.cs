/*
 * Presents the welcome screen with "let's get started" and demo-mode buttons from the shared
 * splash view. Click handlers are attached in OnStart and detached in OnStop, so each start and
 * stop pair leaves exactly one subscription per button. Either click hides the buttons and shows
 * the spinner, sets the hearing model's demo flag, enters or exits the entry flow, and starts the
 * startup manager without awaiting it. The back button is ignored.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using AndroidX.ConstraintLayout.Widget;
using CyveZo.App.Model;
using CyveZo.App.Model.Settings.Model.UserSettings;
using Gandalf.ViewModels.Welcome;
using System;
using Gandalf.AppDeprecation;
using MvvmCross;
using Gandalf.Droid.Extensions;
using Resources = global::Resources;
using Gandalf.EntryFlow;
using Gandalf.Extensions;
using static MvvmCross.Platforms.Android.Binding.BindingContext.ViewBindingSet;
using Gandalf.Droid.Platform;
using Gandalf.Managers;
using Gandalf.Managers.LoggingManager;

namespace Gandalf.Droid.Areas.Main
{
    [Activity(Theme = "@style/DarkTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class WelcomeScreenActivity : GNBaseActivity<CyvezoWelcomeViewModel>
    {
        private IHearingModel _hearingModel;
        private WelcomeSplash _splashControl;

        protected override void OnCreate(Bundle bundle)
        {
            // Window features must be requested before the content view is set, so this precedes
            // base.OnCreate and SetContentView.
            RequestWindowFeature(WindowFeatures.NoTitle);
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.welcome_screen);

            _splashControl = FindViewById<WelcomeSplash>(Resource.Id.welcome_splash);
            _splashControl?.Init();
        }

        protected override void OnStart()
        {
            base.OnStart();

            // The buttons exist only when FindAllViews ran with this activity as the view's
            // context.
            if (_splashControl.DemoModeButton != null)
                _splashControl.DemoModeButton.Click += GotoDemoMode;

            if (_splashControl.LetsGetStartedButton != null)
                _splashControl.LetsGetStartedButton.Click += LetsGetStarted;

            CheckAppDeprecated();
        }

        private void CheckAppDeprecated()
        {
            // Runs the deprecation rule without awaiting; FireAndForgetSafeAsync receives the
            // task.
            Mvx.IoCProvider.Resolve<IAppDeprecated>().RunRuleFromWelcomeScreen().FireAndForgetSafeAsync();
        }

        protected override void OnStop()
        {
            if (_splashControl.DemoModeButton != null)
                _splashControl.DemoModeButton.Click -= GotoDemoMode;

            if (_splashControl.LetsGetStartedButton != null)
                _splashControl.LetsGetStartedButton.Click -= LetsGetStarted;

            base.OnStop();
        }

        /// <summary>
        /// Starts the normal path: demo mode off, entry flow entered, then the startup manager
        /// started without awaiting.
        /// </summary>
        private void LetsGetStarted(object sender, EventArgs e)
        {
            HandleButtonClick();
            SetDemoMode(false);
            Mvx.IoCProvider.GetSingleton<IEntryFlowManager>().EnterEntryFlow();
            Mvx.IoCProvider.GetSingleton<IStartupManager>().Start().FireAndForgetSafeAsync();
        }

        /// <summary>
        /// Demo path: sets the demo flag and MainScreenRule.ShowMainScreen, then leaves the entry
        /// flow before starting the startup manager.
        /// </summary>
        private void GotoDemoMode(object sender, EventArgs e)
        {
            HandleButtonClick();
            SetDemoMode(true);
            Gandalf.Managers.StartupManager.Rules.MainScreenRule.ShowMainScreen = true;
            Mvx.IoCProvider.GetSingleton<IEntryFlowManager>().ExitEntryFlow();
            Mvx.IoCProvider.GetSingleton<IStartupManager>().Start().FireAndForgetSafeAsync();
        }

        private void HandleButtonClick()
        {
            _splashControl.HandleButtonClick();
        }
        
        private void SetDemoMode(bool value)
        {
            // Resolved on each call; it is only used here, to set DemoMode.
            _hearingModel = Mvx.IoCProvider.GetSingleton<IHearingModel>();
            _hearingModel.DemoMode = value;
        }

        /// <summary>
        /// Omitting the base call swallows the back press, so the activity stays open.
        /// </summary>
        public override void OnBackPressed()
        {
            return;
        }
    }
}
