/*
 * Checklist page with three yes/no questions, each tied to an RSRPreflightResult flag and each
 * starting at "no". The Continue button decides its target from the current answers: any "yes"
 * leads to ContactDispenserViewModel, and otherwise to DefineProblemViewModel. Just before
 * navigating, the flags of every "yes" answer are combined into StateData.PreflightResult.
 * AllItemsSelectedStrategy is given the page elements, so navigation depends on the state of those
 * elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.Common.Extensions.Glide;
using Gandalf.Common.NavigationBase;
using Gandalf.NavigationFlow;
using Gandalf.ROS.Common;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Pages;
using MvvmCross.Navigation;
using PageElementViewModel = Gandalf.ViewModels.Common.Pages.PageElementViewModel;

namespace Gandalf.ROS.RSR
{
    [NavigationFlow(flowRoot: true)]
    public class PreFlightViewModel : RsrPageViewModel<PageViewModelInitArguments>
    {
        public PreFlightViewModel(IMvxNavigationService navigationService) : base(navigationService)
        {
            // A lambda is passed rather than the list itself, so the strategy reads PageElements
            // when it runs, after CreateItems has filled them.
            NavigationStrategy = new AllItemsSelectedStrategy(() => PageElements);
        }

        /// <summary>
        /// Evaluated again on each enumeration, so it always reflects the current answers. Elements
        /// that are not yes/no questions are skipped. A null SelectedAnswer counts as "no" through
        /// GetValueOrDefault.
        /// </summary>
        private IEnumerable<YesNoPageElementViewModel<RSRPreflightResult>> YesAnswers
        {
            get
            {
                foreach (var y in PageElements)
                {
                    if (y is YesNoPageElementViewModel<RSRPreflightResult> y1)
                    {
                        if(y1.SelectedAnswer.GetValueOrDefault())
                            yield return y1;
                    }
                }
            }
        }

        /// <summary>
        /// Handed to CreateDynamicContinueButton as a delegate, so the target follows the answers
        /// when it is called rather than when Prepare ran.
        /// </summary>
        private Type GetNextViewModelType()
        {

            if (YesAnswers.Any())
            {
                return typeof(ContactDispenserViewModel);
            }
            else
            {
                return typeof(DefineProblemViewModel);
            }

        }

        /// <summary>
        /// With no StateData, nothing is recorded. The result is reset to None before the flags are
        /// ORed in, so answers changed after going back leave no stale flags. Example: "yes" on the
        /// first and third questions gives HearingHasChanged | HearingAidsDoNotFit.
        /// </summary>
        protected override void NavigationWillOccur()
        {
            if (StateData == null)
            {
                return;
            }
            StateData.PreflightResult = RSRPreflightResult.None;
            foreach (var y in YesAnswers)
            {
                StateData.PreflightResult |= y.Value;
            }
        }
        protected override string LeaveView()
        {
            return "BeforeWeBegin";
        }

        /// <summary>
        /// Builds the elements on a thread-pool task. Only the first question sets ShowLabels.
        /// </summary>
        protected override async Task<PageElementViewModel[]> CreateItems()
        {
            return await Task.Run(() => new PageElementViewModel[]
                {
                    MessagePageElementViewModel.CreateCaptionHeaderWithText(new StringsIds()),
                    MessagePageElementViewModel.CreateCaptionHeaderWithText(new StringsIds("ROSNewRsrLabelBeforeWeBeginTitle")),
                    MessagePageElementViewModel.CreateHeaderMessageWithText(new StringsIds("ROSNewRsrLabelBeforeWeBeginMessage")),
               
                    new YesNoPageElementViewModel<RSRPreflightResult>(new StringsIds("ROSNewRsrLabelHearingNotChanged"), RSRPreflightResult.HearingHasChanged){ ShowLabels = true, SelectedAnswer = false },
                    new YesNoPageElementViewModel<RSRPreflightResult>(new StringsIds("ROSNewRsrLabelHearingAidsNotBroken"), RSRPreflightResult.HearingAidsAreFaulty){SelectedAnswer = false},
                    new YesNoPageElementViewModel<RSRPreflightResult>(new StringsIds("ROSNewRsrLabelHearingAidsFitInEars"), RSRPreflightResult.HearingAidsDoNotFit){SelectedAnswer = false}

                    });
        }

        /// <summary>
        /// Buttons are added after base.Prepare, in the order Cancel, Previous, Continue.
        /// </summary>
        public override void Prepare(PageViewModelInitArguments parameter)
        {
            base.Prepare(parameter);

            Footer.AddButton(CreateCancelButton(Alignment.Right));
            Footer.AddButton(CreateGoToPreviousButton(Alignment.Left));
            Footer.AddButton(CreateDynamicContinueButton(GetNextViewModelType, Alignment.Right));
        }
    }
}
