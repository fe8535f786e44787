/*
 * Sets up a two-step screen that shows how to put the accessory into pairing mode, picking the
 * title, image and steps from the accessory type in the flow parameter. Initialize awaits the base
 * setup first, then fills these view properties and sets up the buttons. Only the primary Done
 * action stays active. Tapping it raises an event on the shared pairing manager's flow events
 * before the base primary command runs.
 */
using System.Threading.Tasks;
using Gandalf.Accessory.Pairing.Base;
using Gandalf.Accessory.Pairing.Interfaces;
using Gandalf.Classes;
using Gandalf.ViewModels.Common;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using CyveZo.App.Accessory.Enums;

namespace Gandalf.Accessory.Pairing.ViewModels
{
    /// <summary>
    /// Two-step guide for putting the accessory into pairing mode. Close is hidden, so the user
    /// leaves by going back or tapping Done.
    /// </summary>
    public class AccessoryPairingMagicPairingGuideViewModel : BaseAccessoryPairingFlowStepsViewModel
    {
        public AccessoryPairingMagicPairingGuideViewModel(IMvxNavigationService navigationService,
            IAccessoryPairingManager accessoryPairingManager,
            Demo.IDemoAccessoryManager demoAccessoryManager) : base(navigationService, accessoryPairingManager, demoAccessoryManager)
        {
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            // Only MultiMic gets its own title, image and step texts; TVConnector and any other
            // enum value fall through to the TV streamer setup.
            switch (Parameter.ActualAccessoryType)
            {
                case AccessoryType.MultiMic:
                    NavigationBarTitleLabel.Text = new StringsIds("AccPairMic4");
                    ImagePath = "accessory_multimic_pairing_mode";
                    // Steps is given a new collection rather than filled in place, and each branch
                    // builds its own pair of steps.
                    Steps = new System.Collections.ObjectModel.ObservableCollection<StepModel>
                    {
                        StepModel.CreateStepModelWithImage(imageSource: "accessory_multimic_onoff", text: new StringsIds("AccTurnOnMic4")),
                        StepModel.CreateStepModelWithImage(imageSource: "accessory_led", text: new StringsIds("AccPairButtonMic4"))
                    };
                    break;

                case AccessoryType.TVConnector:
                // Unknown accessory types show the TV streamer steps.
                default:
                    NavigationBarTitleLabel.Text = new StringsIds("AccPairTVStreamer3");
                    ImagePath = "accessory_tvstreamer_pairing_mode";
                    // The TV streamer steps reuse the MultiMic on/off and LED images, so only the
                    // text ids tell the two accessory types apart.
                    Steps = new System.Collections.ObjectModel.ObservableCollection<StepModel>
                    {
                        StepModel.CreateStepModelWithImage(imageSource: "accessory_multimic_onoff", text: new StringsIds("AccTurnOnTV4")),
                        StepModel.CreateStepModelWithImage(imageSource: "accessory_led", text: new StringsIds("AccPairButtonTV4"))
                    };
                    break;
            }

            // The button state is set after the switch, so it is the same for every accessory
            // type. Done is the only action left besides going back.
            PrimaryActionVisible = true;
            SecondaryActionVisible = false;
            RightNavigationBarActionVisible = false;
            PrimaryAction.Label.Text = new StringsIds("ProgOverviewButtonDone");
        }

        protected override ButtonViewModel CreateLeftNavigationBarButton(IMvxCommand command, StringsIds text = null, string iconName = "icon_arrow_back_m")
        {
            // The text argument is dropped, so the back button always shows only the arrow icon.
            return base.CreateLeftNavigationBarButton(command, null, iconName: "icon_arrow_back_m");
        }

        /// <summary>
        /// Adds nothing of its own and simply forwards to the base back handling.
        /// </summary>
        protected override Task DoLeftNavigationBarCommand()
        {
            return base.DoLeftNavigationBarCommand();
        }

        protected override Task DoPrimaryCommand()
        {
            // Raised before the base command, so the flow reacts to Done before the base handling.
            _accessoryPairingManager.FlowNavigationEvents.RaiseUserTappedDoneWithMagicPairingGuide();
            return base.DoPrimaryCommand();
        }
    }
}
