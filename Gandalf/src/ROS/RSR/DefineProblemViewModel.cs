/*
 * Implements the RSR step where the user picks one or more hearing problems from a fixed list of
 * choices. Continue stays blocked until at least one choice is selected. Just before navigation,
 * NavigationWillOccur combines the selected values into StateData.ProblemDefinition, takes the
 * first selected label as the title and stores summary text and accessibility lines under this
 * type. When the flow starts from FPR, Prepare rebuilds the footer without a previous button. The
 * static AddQuestionsAndAnswers turns a stored flag set back into a questionnaire question whose
 * answers mirror the on-screen choices.
 */
using Gandalf.Classes;
using Gandalf.NavigationFlow;
using Gandalf.ROS.Common;
using Gandalf.ViewModels.Common.Pages;
using Gandalf.ViewModels.Pages.Common;
using GN.UI.DesignSystem.CommonTypes;
using MvvmCross.Navigation;
using CyveZo.XPlatform.CloudCommonData.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Resources;
using CyveZo.XPlatform.CloudCommonData;

namespace Gandalf.ROS.RSR;

[NavigationFlow(IsStart = true)]
public class DefineProblemViewModel : RsrPageViewModel<PageViewModelInitArguments>
{
    #region PrepareViewModel
    public override void Prepare(PageViewModelInitArguments args)
    {
        base.Prepare(args);

        // The constructor has already filled the footer by the time Prepare runs, so the list is
        // cleared and rebuilt with only cancel and a centered continue button, dropping the
        // go-to-previous button.
        if (args.StartedFromFPR)
        {
            DefaultInitRSRFlow(3, 0);
            StateData.StartedFromFPR = args.StartedFromFPR;
            StateData.ComparisonValue = args.ComparisonValue;
            Footer.ButtonList.Clear();
            Footer.AddButton(CreateRsrCancelButtonWithConfirmation());
            Footer.AddButton(this.CreateContinueButton<DefineWhenViewModel>(Alignment.Center, false));
        }
    }

    #endregion

    #region Constructor

    public DefineProblemViewModel(IMvxNavigationService navigationService) : base(navigationService)
    {
        Footer.AddButton(CreateRsrCancelButtonWithConfirmation());
        Footer.AddButton(CreateGoToPreviousButton(Alignment.Left));
        Footer.AddButton(this.CreateContinueButton<DefineWhenViewModel>());

        NavigationStrategy = new AnySelectedItemStrategy(() => PageElements);
    }

    #endregion

    protected override string LeaveView() => "DefineProblem";

    protected override void OnItemsCreatedAsync()
    {
        base.OnInitComplete();

        // Problem-dependent elements are shown when StateData is null or the flow started from
        // FPR, and hidden otherwise.
        var doShowProblemDependentElements = true;

        // don't hide elements when started from FPR, because then this viewmodel isn't used as sub-step
        if (StateData != null && !StateData.StartedFromFPR)
        {
            doShowProblemDependentElements = false;
        }

        DefaultOnItemsCreatedFlow(AddDemoModeElements, doShowProblemDependentElements);
    }

    private void AddDemoModeElements()
    {
    }

    protected override async Task<PageElementViewModel[]> CreateItems()
    {
        CheckForCreateItemsAsyc();

        // These string ids and flags match those passed to AddAnswer in AddQuestionsAndAnswers;
        // keep both lists in step so the questionnaire mirrors what the user saw.
        var elements = new PageElementViewModel[]
        {
            MessagePageElementViewModel.CreateCaptionHeaderWithText(new StringsIds()),
            MessagePageElementViewModel.CreateCaptionHeaderWithText(new StringsIds("ROSNewRSRDefineProblemStepOneTitle")),
            MessagePageElementViewModel.CreateHeaderMessageWithText(new StringsIds("ROSNewRSRDefineProblemStepOneLabel")),
            new ChoicePageElementViewModel<RsrProblemDefinition>(new StringsIds("ROSNewRSRDefineProblemStepOneChoiceLabelTooLoud"), RsrProblemDefinition.TooLoud),
            new ChoicePageElementViewModel<RsrProblemDefinition>(new StringsIds("ROSNewRSRDefineProblemStepOneChoiceLabelTooSoft"), RsrProblemDefinition.TooSoft),
            new ChoicePageElementViewModel<RsrProblemDefinition>(new StringsIds("ROSNewRSRDefineProblemStepOneChoiceLabelMuffled"), RsrProblemDefinition.Muffled),
            new ChoicePageElementViewModel<RsrProblemDefinition>(new StringsIds("ROSNewRSRDefineProblemStepOneChoiceLabelStatic"), RsrProblemDefinition.Static),
            new ChoicePageElementViewModel<RsrProblemDefinition>(new StringsIds("ROSNewRSRDefineProblemStepOneChoiceLabelTooSharp"), RsrProblemDefinition.TooSharp),
            new ChoicePageElementViewModel<RsrProblemDefinition>(new StringsIds("ROSNewRSRDefineProblemStepOneChoiceLabelFluctuation"), RsrProblemDefinition.Fluctuation),
            new ChoicePageElementViewModel<RsrProblemDefinition>(new StringsIds("ROSNewRSRDefineProblemChoiceLabelOther"), RsrProblemDefinition.Other),
        };

        return await Task.FromResult(elements);
    }

    protected override void NavigationWillOccur()
    {
        if (StateData != null)
        {
            // ProblemDefinition is reset before being rebuilt so that choices deselected on an
            // earlier visit do not linger. For example, selecting TooLoud and then Muffled gives
            // TooLoud | Muffled. If nothing is selected, it stays None and Title ends up null.
            StateData.ProblemDefinition = RsrProblemDefinition.None;
            StateData.Title = null;
        }

        var summaryTextData = new StringsIds();
        var summaryAccessibilityData = new StringsIds();
        StringsIds titleElement = null;

        foreach (var choiceElement in SelectedItems)
        {
            if (StateData != null)
            {
                StateData.ProblemDefinition |= choiceElement.SelectedValue;
            }

            // ??= keeps the label of the first selected choice in page order as the title; later
            // selections do not replace it.
            titleElement ??= choiceElement.Text.Text;

            if (StateData != null)
            {
                summaryTextData += StateData.CreateSummaryLine(choiceElement.Text.Text);
                // The accessibility line pairs UITestIDs.RsrProblem with the enum name of the
                // choice, so it follows the selected values rather than the translated text.
                summaryAccessibilityData += StateData.CreateSummaryLine(new StringsIds(UITestIDs.RsrProblem, choiceElement.SelectedValue.ToString()));
            }
        }

        if (StateData != null)
        {
            StateData.Title = titleElement;

            // The summary is stored under this type, so each visit replaces the entry from any
            // earlier visit.
            StateData.SetSummaryForOwner(typeof(DefineProblemViewModel), summaryTextData, summaryAccessibilityData);
        }
    }

    
    /// <summary>
    /// Iterator that walks PageElements again on every enumeration and yields only the problem
    /// choices currently selected.
    /// </summary>
    private IEnumerable<ChoicePageElementViewModel<RsrProblemDefinition>> SelectedItems
    {
        get
        {
            foreach (var element in PageElements)
            {
                if (element is ChoicePageElementViewModel<RsrProblemDefinition> choiceElement && choiceElement.IsSelected)
                {
                    yield return choiceElement;
                }
            }
        }
    }

    /// <summary>
    /// Adds one multiple-choice question holding every problem option, in the same order as the
    /// page. Each answer is marked selected when its flag is set in selectedAnswers.
    /// </summary>
    internal static void AddQuestionsAndAnswers(ICollection<RSRQuestionnaireQuestionInfo> questions, RsrProblemDefinition selectedAnswers)
    {
        var statusTypePicker = new RSRQuestionnaireQuestionInfo
        {
            Answers = new List<RSRQuestionnaireQuestionAnswerInfo>(),
            QuestionType = RSRQuestionnaireQuestionType.MultipleChoiceAnswerWithSubAnswers,
            TitleId = Strings.ROSNewRSRDefineProblemStepOneTitle
        };

        AddAnswer(selectedAnswers, statusTypePicker, "ROSNewRSRDefineProblemStepOneChoiceLabelTooLoud", RsrProblemDefinition.TooLoud);
        AddAnswer(selectedAnswers, statusTypePicker, "ROSNewRSRDefineProblemStepOneChoiceLabelTooSoft", RsrProblemDefinition.TooSoft);
        AddAnswer(selectedAnswers, statusTypePicker, "ROSNewRSRDefineProblemStepOneChoiceLabelMuffled", RsrProblemDefinition.Muffled);
        AddAnswer(selectedAnswers, statusTypePicker, "ROSNewRSRDefineProblemStepOneChoiceLabelStatic", RsrProblemDefinition.Static);
        AddAnswer(selectedAnswers, statusTypePicker, "ROSNewRSRDefineProblemStepOneChoiceLabelTooSharp", RsrProblemDefinition.TooSharp);
        AddAnswer(selectedAnswers, statusTypePicker, "ROSNewRSRDefineProblemStepOneChoiceLabelFluctuation", RsrProblemDefinition.Fluctuation);
        AddAnswer(selectedAnswers, statusTypePicker, "ROSNewRSRDefineProblemChoiceLabelOther", RsrProblemDefinition.Other);

        questions.Add(statusTypePicker);
    }

    private static void AddAnswer(RsrProblemDefinition selectedAnswers, RSRQuestionnaireQuestionInfo question, string id, RsrProblemDefinition flag)
    {
        // The fallback text is looked up from the resource manager using the same id that is
        // stored in TextualAnswerId.
        var answer = new RSRQuestionnaireQuestionAnswerInfo
        {
            AnswerType = RSRQuestionnaireQuestionAnswerType.OneChoice,
            TextualAnswerFallback = Strings.ResourceManager.GetString(id),
            TextualAnswerId = id,
            IsSelectedAnswer = selectedAnswers.HasFlag(flag)
        };
        question.Answers.Add(answer);
    }
}
