/*
 * Incompatibility screen for an app that is already installed. It shares its title key with the
 * other incompatibility screens, uses its own description key, and its primary button asks the
 * injected app launcher to open that app.
 */
using System;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.PairingFlow.Interfaces;
using Gandalf.ViewModels.Common;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace Gandalf.PairingFlow.ViewModels.Errors
{
    public class PairingFlowNotCompatibleHearingAidOpenInstalledAppViewModel : BasePairingFlowErrorViewModel
    {
        private readonly IPairingFlowAppLauncher _appLauncher;

        public PairingFlowNotCompatibleHearingAidOpenInstalledAppViewModel(IMvxNavigationService navigationService, IPairingFlowManager pairingFlowManager, IPairingFlowAppLauncher appLauncher) : base(navigationService, pairingFlowManager)
        {
            // A null launcher fails at construction rather than on the first tap.
            _appLauncher = appLauncher ?? throw new ArgumentNullException(nameof(appLauncher));
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            ImagePath = "connected_app_l";
            Title.Text = new StringsIds("CompatibilityHeader1");
            Description.Text = new StringsIds("GCErrorMsgNotCompatible2");
        }

        protected override ButtonViewModel CreatePrimaryButton(IMvxCommand command, StringsIds text = null)
        {
            return base.CreatePrimaryButton(command, new StringsIds("CompatibilityButtonOpen"));
        }

        protected override Task DoPrimaryCommand()
        {
            // The error is not cleared here, so the screen stays as it is after the other app
            // opens.
            _appLauncher.OpenApp();

            return Task.CompletedTask;
        }
    }
}
