/*
 * Provides the restart-hearing-instruments screens. A shared abstract base sets the restart title
 * and a non-looping animation, and the step-one screen picks its animation and numbered
 * instruction steps from the hearing-instrument type in the navigation parameter. Tapping the
 * primary button hides it and raises the step-one continue event for the flow to handle.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.PairingFlow.Interfaces;
using MvvmCross.Navigation;

namespace Gandalf.PairingFlow.ViewModels
{
    public abstract class PairingFlowRestartHearingInstrumentStepsViewModel : BasePairingFlowStepsViewModel
    {
        protected PairingFlowRestartHearingInstrumentStepsViewModel(IMvxNavigationService navigationService, IPairingFlowManager pairingFlowManager) 
            : base(navigationService, pairingFlowManager)
        {
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            this.Title.Text = new StringsIds("RestartTitle");
            // LoopAnimation is turned off for every restart step screen derived from this base.
            LoopAnimation = false;
        }
    }

    public class PairingFlowRestartHearingInstrumentsStep1ViewModel : PairingFlowRestartHearingInstrumentStepsViewModel
    {
        public PairingFlowRestartHearingInstrumentsStep1ViewModel(IMvxNavigationService navigationService, IPairingFlowManager pairingFlowManager) 
            : base(navigationService, pairingFlowManager)
        {
        }

        /// <summary>
        /// The switch reads Parameter after base.Prepare. In MvvmCross, Prepare runs before
        /// Initialize, so the animation and steps are in place when the screen initializes.
        /// </summary>
        public override void Prepare(PairingFlowViewModelParameters parameter)
        {
            base.Prepare(parameter);

            // Behind-the-ear rechargeables get two steps, in-the-ear rechargeables three and
            // replaceables one, each labelled with its number.
            switch (Parameter.HearingInstrumentType)
            {
                case PairingFlowHearingInstrumentType.RechargeableBehindTheEar:
                    AnimationPath = "restarting_rechargeable_insert";
                    Steps = new ObservableCollection<StepModel>
                    {
                        StepModel.CreateStepModelWithLabel("1", new StringsIds("PairRestartRechargeable1")),
                        StepModel.CreateStepModelWithLabel("2", new StringsIds("PairRestartRechargeable2"))
                    };
                    break;
                case PairingFlowHearingInstrumentType.RechargeableInTheEar:
                    AnimationPath = "restarting-rechargeablecic_insert";
                    Steps = new ObservableCollection<StepModel>
                    {
                        StepModel.CreateStepModelWithLabel("1", new StringsIds("PairRestartRechargeable5")), 
                        StepModel.CreateStepModelWithLabel("2", new StringsIds("PairRestartRechargeable6")),
                        StepModel.CreateStepModelWithLabel("3", new StringsIds("PairRestartRechargeable7"))
                    };
                    break;
                case PairingFlowHearingInstrumentType.Replaceable:
                    AnimationPath = "restarting_replaceable_insert";
                    Steps = new ObservableCollection<StepModel>
                    {
                        StepModel.CreateStepModelWithLabel("1", new StringsIds("PairRestartReplaceables1"))
                    };
                    break;
                // Any other type throws ArgumentException, so the screen cannot be prepared
                // without a supported type.
                default:
                    throw new ArgumentException($"Unsupported {nameof(Parameter.HearingInstrumentType)}: {Parameter.HearingInstrumentType}", nameof(parameter));
            }
        }

        protected override Task DoPrimaryCommand()
        {
            // Hidden before the event is raised so it cannot be tapped again.
            PrimaryActionVisible = false;

            this.PairingFlowManager.FlowNavigationEvents.RaiseUserTappedContinueToRestartHearingInstrumentsStep1();

            return Task.CompletedTask;
        }
    }
}
