/*
 * Implements the RSR step that collects severity, ear side and, unless the chosen "when" answer is
 * a phone call or streaming audio, the affected programs. CreateItems builds the pickers with
 * section headers and dividers. A composite navigation strategy requires a selection in each
 * picker that is shown. NavigationWillOccur copies the selections into StateData and stores
 * summary lines. The static AddQuestionsAndAnswers builds the same questions for a questionnaire
 * and decides on the program question by inspecting a "when" question that is already in the list.
 */
using Gandalf.ViewModels.Common.Pages;
using Gandalf.NavigationFlow;
using Gandalf.ROS.Common;
using Gandalf.ViewModels.Pages.Common;
using GN.UI.DesignSystem.CommonTypes;
using MvvmCross.Navigation;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CyveZo.XPlatform.CloudCommonData.Models;
using Resources;

namespace Gandalf.ROS.RSR;

[NavigationFlow(IsStart = true)]
public class DefineSeverityViewModel : SelectionManagerViewModel<PageViewModelInitArguments>
{
    #region Constructor

    public DefineSeverityViewModel(IMvxNavigationService navigationService) : base(navigationService)
    {
        Footer.AddButton(CreateRsrCancelButtonWithConfirmation());
        Footer.AddButton(CreateGoToPreviousButton(Alignment.Left));
        Footer.AddButton(this.CreateContinueButton<SummaryPageViewModel>());

        // The constructor runs before CreateItems, so the pickers are still null here and the
        // strategies must read them through lambdas.
        NavigationStrategy = new CompositeNavigationBlockedStrategy(GetNavigationStrategies());
    }

    private IEnumerable<INavigationBlockedStrategy> GetNavigationStrategies()
    {
        yield return new AnySelectedItemStrategy(() => SeverityPicker.ChoiceElements);
        yield return new AnySelectedItemStrategy(() => EarSidePicker.ChoiceElements);

        // Uses the same condition as CreateItems, so the program picker is required only when it
        // is actually displayed.
        if (ShowProgramPicker())
        {
            yield return new AnySelectedItemStrategy(() => ProgramPicker.ChoiceElements);
        }
    }

    #endregion

    private SeverityPickerViewModel SeverityPicker { get; set; }

    private EarSidePickerViewModel EarSidePicker { get; set; }

    private ProgramPickerViewModel ProgramPicker { get; set; }

    protected override Task<PageElementViewModel[]> CreateItems()
    {
        // Fresh pickers are created on every CreateItems call, so any rebuild of the items
        // discards earlier selections.
        SeverityPicker = new();
        EarSidePicker = new EarSidePickerViewModel();
        ProgramPicker = new ProgramPickerViewModel();

        // Each divider instance is placed in the list more than once.
        var divider = new DividerPageElementViewModel() { Height = 8, BackgroundColor = SharedThemeManager.LightTheme.Background };
        var sectionDivider = new DividerPageElementViewModel() { Height = 11, BackgroundColor = RosStylingHelper.MessageTitleBackgroundColor, IndentationLevel = -1 };

        var severityElements = new List<PageElementViewModel>
        {
            sectionDivider,
            MessagePageElementViewModel.CreateCaptionHeaderWithText(new StringsIds("ROSNewRSRDefineSeverityLabelHeaderMessage").ToUpper()),
            sectionDivider,
            SeverityPicker,            
            divider,

            sectionDivider,
            MessagePageElementViewModel.CreateCaptionHeaderWithText(new StringsIds("ROSNewRSRDefineSideLabelHeaderMessage").ToUpper()),
            sectionDivider,
            EarSidePicker,
            divider
        };

        if (ShowProgramPicker())
        {
            severityElements.Add(sectionDivider);
            severityElements.Add(MessagePageElementViewModel.CreateCaptionHeaderWithText(new StringsIds("ROSNewRSRDefineProgramLabelHeaderMessage").ToUpper()));
            severityElements.Add(sectionDivider);
            severityElements.Add(ProgramPicker);
        }

        return Task.FromResult(severityElements.ToArray());
    }
    
    private bool ShowProgramPicker()
    {
        return !ContainsWhenDefinitionMixInAnswer();
    }

    private bool ContainsWhenDefinitionMixInAnswer()
    {
        if (StateData == null)
        {
            return false;
        }

        // Only these two WhenDefinition values hide the program picker; a null StateData keeps it
        // visible.
        return StateData.WhenDefinition == RsrWhenDefinition.EnvironmentPhoneCall || StateData.WhenDefinition == RsrWhenDefinition.EnvironmentStreamingAudio;
    }

    protected override string LeaveView() => "HowSevereIsTheProblem";

    protected override void NavigationWillOccur()
    {
        base.NavigationWillOccur();

        // ProgramIndeces is assigned even when the program picker is hidden.
        StateData.Severity = SeverityPicker.SelectedChoice;
        StateData.EarSide = EarSidePicker.SelectedChoice;
        StateData.ProgramIndeces = ProgramPicker.SelectedValues;
        // First throws if nothing is selected; navigation reaches this point only after the
        // strategies have seen a selected severity and a selected ear side.
        var summaryTextData = StateData.CreateSummaryLine(SeverityPicker.ChoiceElements.First(x => x.IsSelected).SelectedTextViewModel.Text);
        var summaryAccessibilityData = StateData.CreateSummaryLine(new StringsIds(UITestIDs.RsrSeverity, SeverityPicker.ChoiceElements.First(x => x.IsSelected).SelectedValue.ToString()));
        // The ear side line is the translated ear side label, a space, and then the selected
        // option's text.
        summaryTextData += StateData.CreateSummaryLine(new StringsIds("ROSNewRSRSummaryLabelEarSideSummary") + " " + EarSidePicker.ChoiceElements.First(x => x.IsSelected).SelectedTextViewModel.Text);
        summaryAccessibilityData += StateData.CreateSummaryLine(new StringsIds(UITestIDs.RsrEarside, EarSidePicker.ChoiceElements.First(x => x.IsSelected).SelectedValue.ToString()));

        // Adds one summary line per selected program; its accessibility line uses the program's
        // EnvironmentID.
        foreach (var element in ProgramPicker.ChoiceElements.Where(x => x.IsSelected))
        {
            summaryTextData += StateData.CreateSummaryLine(element.TextViewModel.Text);
            summaryAccessibilityData += StateData.CreateSummaryLine(new StringsIds(UITestIDs.RsrValue, element.EnvironmentID.ToString()));
        }

        StateData.SetSummaryForOwner(typeof(DefineSeverityViewModel), summaryTextData, summaryAccessibilityData);
    }

    internal static void AddQuestionsAndAnswers(ICollection<RSRQuestionnaireQuestionInfo> questions, Severity severityAnswer, RsrEarside earSideAnswer, IEnumerable<int> programAnswer)
    {
        // Each picker adds its own question and returns it, and the title id is then overwritten
        // with this page's header string.
        SeverityPickerViewModel.AddQuestionsAndAnswers(questions, severityAnswer).TitleId = Strings.ROSNewRSRDefineSeverityLabelHeaderMessage;
        EarSidePickerViewModel.AddQuestionsAndAnswers(questions, earSideAnswer).TitleId = Strings.ROSNewRSRDefineSideLabelHeaderMessage;

        if (ShowProgramPickerQuestions(questions))
        {
            ProgramPickerViewModel.AddQuestionsAndAnswers(questions, programAnswer).TitleId = Strings.ROSNewRSRDefineProgramLabelHeaderMessage;
        }
    }

    /// <summary>
    /// Searches for the "when" question by its TitleId, so it must already be in the collection for
    /// the check to work; if it is missing, the program question is included. For example, a "when"
    /// question with phone call selected leaves out the program question.
    /// </summary>
    private static bool ShowProgramPickerQuestions(ICollection<RSRQuestionnaireQuestionInfo> questions)
    {
        var whenDefinition = questions.FirstOrDefault(x => x.TitleId == Strings.ROSNewRSRDefineWhenLabelHeaderMessage);

        if (whenDefinition == null)
        {
            return true;
        }

        return !whenDefinition.Answers.Any(x => ContainsMixInAnswer(x));
    }

    private static bool ContainsMixInAnswer(RSRQuestionnaireQuestionAnswerInfo answerInfo)
    {
        // An answer counts only when its id is the phone call or streaming audio option and it is
        // marked selected, mirroring the two RsrWhenDefinition values checked on the page.
        return (answerInfo.TextualAnswerId == "ROSNewRSRDefineWhenLabelOptionInCertainEnvironmentsInPhoneCall" || answerInfo.TextualAnswerId == "ROSNewRSRDefineWhenLabelOptionInCertainEnvironmentsStreamingAudio")
               && answerInfo.IsSelectedAnswer;
    }
}
