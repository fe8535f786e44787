/*
 * A generic error screen in the pairing flow. It shows a timeout title and two steps, and its
 * single primary button raises the error-cleared event.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.PairingFlow.Interfaces;
using Gandalf.ViewModels.Common;
using MvvmCross.Commands;
using MvvmCross.Navigation;


namespace Gandalf.PairingFlow.ViewModels.Errors
{
    public class PairingFlowSomethingWentWrongViewModel : BasePairingFlowErrorStepsViewModel
    {
        public PairingFlowSomethingWentWrongViewModel(IMvxNavigationService navigationService, IPairingFlowManager pairingFlowManager) : base(navigationService, pairingFlowManager)
        {
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            ImagePath = "something_went_wrong";
            Title.Text = new StringsIds("EntryflowRebootTitleTimeout");

            // The steps use items 0 and 2 of the list strings, each with an empty label.
            Steps = new ObservableCollection<StepModel>
            {
                StepModel.CreateStepModelWithLabel(string.Empty, new StringsIds("NoHearingAidsLsItem0")),
                StepModel.CreateStepModelWithLabel(string.Empty, new StringsIds("NoHearingAidsLsItem2"))
            };
        }

        protected override ButtonViewModel CreatePrimaryButton(IMvxCommand command, StringsIds text = null)
        {
            return base.CreatePrimaryButton(command, new StringsIds("NoHearingAidsMainButton"));
        }

        /// <summary>
        /// Pressing the button only raises the cleared event; nothing is checked first.
        /// </summary>
        protected override Task DoPrimaryCommand()
        {
            RaiseErrorCleared();
            return Task.CompletedTask;
        }
    }
}
