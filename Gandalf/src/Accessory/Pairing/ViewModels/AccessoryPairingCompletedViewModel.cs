/*
 * Shows the last screen of accessory pairing. It picks the title and success image from the
 * accessory type in the parameter, then fills in the congratulation text and a single OK button.
 * When OK is tapped, it tells the pairing manager's flow navigation events that the user has
 * finished, and then hands over to the base primary command.
 */
using System.Threading.Tasks;
using Gandalf.Accessory.Pairing.Base;
using Gandalf.Accessory.Pairing.Interfaces;
using Gandalf.Classes;
using MvvmCross.Navigation;
using CyveZo.App.Accessory.Enums;

namespace Gandalf.Accessory.Pairing.ViewModels
{
    public class AccessoryPairingCompletedViewModel : BaseAccessoryPairingViewModel
    {
        public AccessoryPairingCompletedViewModel(IMvxNavigationService navigationService,
            IAccessoryPairingManager accessoryPairingManager,
            Demo.IDemoAccessoryManager demoAccessoryManager) : base(navigationService,
                                                                                              accessoryPairingManager,
                                                                                              demoAccessoryManager)
        {
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            // Set after base.Initialize, so this value wins over whatever the base setup assigns
            // to the right bar action.
            RightNavigationBarActionVisible = false;

            switch (Parameter.ActualAccessoryType)
            {
                case AccessoryType.MultiMic:
                    NavigationBarTitleLabel.Text = new StringsIds("AccPairMic4");
                    ImagePath = "accessory_multimic_success";
                    break;

                case AccessoryType.TVConnector:
                // Any type other than MultiMic, TVConnector included, gets the TV streamer title
                // and image.
                default:
                    NavigationBarTitleLabel.Text = new StringsIds("AccPairTVStreamer3");
                    ImagePath = "accessory_tvstreamer_succes";
                    break;
            }

            Title.Text = new StringsIds("TrustedBondWellDone");
            // The {$accessory.name} token in the localized text is replaced with the fixed text
            // "My Accessory" before the text is passed as the second argument.
            Description.Text = new StringsIds("AccPairedSuccess", Resources.Strings.AccPairedSuccess.Replace("{$accessory.name}", "My Accessory"));

            PrimaryActionVisible = true;
            PrimaryAction.Label.Text = new StringsIds("ConnectivityButtonOK");
            SecondaryActionVisible = false;
        }

        protected override Task DoPrimaryCommand()
        {
            // The flow event is raised before the base primary command runs.
            _accessoryPairingManager.FlowNavigationEvents.RaiseUserTappedOkToPairingCompleted();
            return base.DoPrimaryCommand();
        }
    }
}
