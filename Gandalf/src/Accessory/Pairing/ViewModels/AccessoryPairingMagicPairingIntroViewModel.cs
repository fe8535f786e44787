/*
 * Shows the intro screen for magic pairing. By accessory type it sets the title, the illustration
 * and a one-step instruction list, then shows a Done button and keeps the right bar action
 * visible. On Done it raises the flow event for finishing the intro before running the base
 * primary command. The left bar button is rebuilt as a back arrow with no text, and its command
 * goes straight to the base.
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
    public class AccessoryPairingMagicPairingIntroViewModel : BaseAccessoryPairingFlowStepsViewModel
    {
        public AccessoryPairingMagicPairingIntroViewModel(IMvxNavigationService navigationService,
            IAccessoryPairingManager accessoryPairingManager,
            Demo.IDemoAccessoryManager demoAccessoryManager) : base(navigationService, accessoryPairingManager, demoAccessoryManager)
        {
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            // MultiMic gets its own title and image; every other type, TVConnector included, falls
            // into the TV streamer branch.
            switch (Parameter.ActualAccessoryType)
            {
                case AccessoryType.MultiMic:
                    NavigationBarTitleLabel.Text = new StringsIds("AccPairMic4");
                    ImagePath = "accessory_magic_multimic";
                    // Both branches build one step with the same image and the same text; only the
                    // title and the main image differ.
                    Steps = new System.Collections.ObjectModel.ObservableCollection<StepModel>
                    {
                        StepModel.CreateStepModelWithImage(imageSource: "accessory_20_cm", text: new StringsIds("AccMagicPairMM2"))
                    };
                    break;

                case AccessoryType.TVConnector:
                default:
                    NavigationBarTitleLabel.Text = new StringsIds("AccPairTVStreamer3");
                    ImagePath = "accessory_magic_tvstreamer";
                    Steps = new System.Collections.ObjectModel.ObservableCollection<StepModel>
                    {
                        StepModel.CreateStepModelWithImage(imageSource: "accessory_20_cm", text: new StringsIds("AccMagicPairMM2"))
                    };
                    break;
            }

            PrimaryActionVisible = true;
            SecondaryActionVisible = false;
            // Unlike the completed screen, this one keeps the right bar action visible.
            RightNavigationBarActionVisible = true;
            PrimaryAction.Label.Text = new StringsIds("ProgOverviewButtonDone");
        }

        /// <summary>
        /// Ignores the caller's text and icon: the base always receives null text and the
        /// back-arrow icon, so no label is passed on.
        /// </summary>
        protected override ButtonViewModel CreateLeftNavigationBarButton(IMvxCommand command, StringsIds text = null, string iconName = "icon_arrow_back_m")
        {
            return base.CreateLeftNavigationBarButton(command, null, iconName: "icon_arrow_back_m");
        }

        /// <summary>
        /// Adds nothing to the base behaviour; back navigation is whatever the base command does.
        /// </summary>
        protected override Task DoLeftNavigationBarCommand()
        {
            return base.DoLeftNavigationBarCommand();
        }

        protected override Task DoPrimaryCommand()
        {
            // The flow event is raised before the base primary command runs.
            _accessoryPairingManager.FlowNavigationEvents.RaiseUserTappedDoneWithMagicPairingIntro();
            return base.DoPrimaryCommand();
        }
    }
}
