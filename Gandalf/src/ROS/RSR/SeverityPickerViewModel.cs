/*
 * Severity picker with three choices in rising order, plus a static helper. The helper turns a
 * chosen severity into a single-choice questionnaire question with one answer per severity, where
 * only the matching answer is marked as selected.
 */
using System.Collections.Generic;
using Gandalf.Classes;
using Gandalf.ROS.Common;
using Gandalf.ViewModels;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Pages;
using CyveZo.App.Cloud;
using CyveZo.XPlatform.CloudCommonData;
using CyveZo.XPlatform.CloudCommonData.Models;
using Strings=Resources.Strings;

namespace Gandalf.ROS.RSR
{
    public class SeverityPickerViewModel : BasePickerViewModel<Severity>
    {
        public SeverityPickerViewModel()            
        {
            // The order of these calls sets the indexes that FirstChoice, SecondChoice and
            // ThirdChoice read.
            CreateAndAddChoice(new StringsIds("ROSNewRSRDefineSeverityLabelChoiceSlightlyAnnoying"), Severity.SlightlyAnnoying);
            CreateAndAddChoice(new StringsIds("ROSNewRSRDefineSeverityLabelChoiceAnnoying"), Severity.Annoying);
            CreateAndAddChoice(new StringsIds("ROSNewRSRDefineSeverityLabelChoiceHIsUnusable"), Severity.HearingAidUnusable);
        }

		public ToggleViewModel<Severity> FirstChoice => this.Choices[0];
		public ToggleViewModel<Severity> SecondChoice => this.Choices[1];
		public ToggleViewModel<Severity> ThirdChoice => this.Choices[2];

        /// <summary>
        /// Appends the new question to the given collection and also returns it. For example,
        /// answer Annoying gives three answers, and only the second has IsSelectedAnswer true.
        /// </summary>
        public static RSRQuestionnaireQuestionInfo AddQuestionsAndAnswers(ICollection<RSRQuestionnaireQuestionInfo> questions, Severity answer)
        {
            var resultQuestion = new RSRQuestionnaireQuestionInfo();
            resultQuestion.Answers = new List<RSRQuestionnaireQuestionAnswerInfo>();
            resultQuestion.QuestionType = RSRQuestionnaireQuestionType.SingleChoice;
            AddAnswer(Severity.SlightlyAnnoying, answer, resultQuestion, "ROSNewRSRDefineSeverityLabelChoiceSlightlyAnnoying");
            AddAnswer(Severity.Annoying, answer, resultQuestion, "ROSNewRSRDefineSeverityLabelChoiceAnnoying");
            AddAnswer(Severity.HearingAidUnusable, answer, resultQuestion, "ROSNewRSRDefineSeverityLabelChoiceHIsUnusable");
            questions.Add(resultQuestion);
            return resultQuestion;
        }

        static void AddAnswer(Severity value, Severity selectedAnswer, RSRQuestionnaireQuestionInfo question, string textId)
        {
        	var answer = new RSRQuestionnaireQuestionAnswerInfo();
        	answer.AnswerType = RSRQuestionnaireQuestionAnswerType.Severity;
            // Stores the text id together with its resolved resource string, so the answer carries
            // both the key and readable text.
            answer.TextualAnswerFallback = Strings.ResourceManager.GetString(textId);
            answer.TextualAnswerId = textId;
        	answer.IsSelectedAnswer = (value == selectedAnswer);
        	question.Answers.Add(answer);
        }
    }
}
