/*
 * Error screen shown when no hearing aids are found, with the searching animation and two hint
 * steps; its primary button only reports the error as cleared through the base's once-only call.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.PairingFlow.Interfaces;
using Gandalf.ViewModels.Common;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace Gandalf.PairingFlow.ViewModels.Errors
{
    public class PairingFlowNoHearingAidsFoundViewModel : BasePairingFlowErrorStepsViewModel
    {
        public PairingFlowNoHearingAidsFoundViewModel(IMvxNavigationService navigationService, IPairingFlowManager pairingFlowManager) : base(navigationService, pairingFlowManager)
        { }

        public async override Task Initialize()
        {
            await base.Initialize();

            AnimationPath = "searching_light";

            Title.Text = new StringsIds("NoHearingAidsTitle");
            // Step numbers are empty strings, so the two hints are shown unnumbered.
            Steps = new ObservableCollection<StepModel>
            {
                StepModel.CreateStepModelWithLabel(String.Empty, new StringsIds("NoHearingAidsLsItem0")),
                StepModel.CreateStepModelWithLabel(String.Empty, new StringsIds("NoHearingAidsLsItem2")),
            };
        }

        protected override ButtonViewModel CreatePrimaryButton(IMvxCommand command, StringsIds text = null)
        {
             return base.CreatePrimaryButton(command, new StringsIds("NoHearingAidsMainButton"));
        }

        protected override Task DoPrimaryCommand()
        {
            // Repeat taps report nothing more because of the base's flag.
            RaiseErrorCleared();

            return Task.CompletedTask;
        }
    }
}
