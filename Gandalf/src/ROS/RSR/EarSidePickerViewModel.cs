/*
 * Shows left, both and right ear toggles, each with its own icon, and enables only the sides
 * backed by the paired hearing instruments. The static part turns a chosen side into a
 * single-choice questionnaire question. That question has three answers, and the one matching the
 * side is flagged.
 */
using Gandalf.Classes;
using Gandalf.ROS.Common;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Pages;
using MvvmCross;
using CyveZo.App.Model;
using CyveZo.XPlatform.CloudCommonData;
using CyveZo.XPlatform.CloudCommonData.Models;
using System.Collections.Generic;
using System.Linq;

namespace Gandalf.ROS.RSR
{
    public class EarSidePickerViewModel : BasePickerViewModel<RsrEarside>
    {
        public EarSidePickerViewModel()
            : base()
        {
            // The call order fixes the indices in Choices that LeftChoice, BothChoice and
            // RightChoice read: 0, 1 and 2. Reordering these calls would make those properties
            // point at the wrong toggles.
            CreateAndAddChoice(new StringsIds(nameof(Resources.Strings.ROSNewRSRDefineEarsideLabelLeft)), RsrEarside.Left, "ros_ear_left_s");
            CreateAndAddChoice(new StringsIds(nameof(Resources.Strings.ROSNewRSRDefineEarsideLabelBoth)), RsrEarside.Both, "ros_ear_both_s");
            CreateAndAddChoice(new StringsIds(nameof(Resources.Strings.ROSNewRSRDefineEarsideLabelRight)), RsrEarside.Right, "ros_ear_right_s");
            // This must run after all three choices exist, because it indexes Choices through the
            // side properties.
            ConfigureChoicesEnabledState();
        }

        public ToggleViewModel<RsrEarside> LeftChoice
        {
            get { return Choices[0]; }
        }

        public ToggleViewModel<RsrEarside> BothChoice
        {
            get { return Choices[1]; }
        }

        public ToggleViewModel<RsrEarside> RightChoice
        {
            get { return Choices[2]; }
        }

        /// <summary>
        /// Always adds three answers in the order left, both, right, and sets no title. The
        /// instance it appended is returned so the caller can keep working on it.
        /// </summary>
        public static RSRQuestionnaireQuestionInfo AddQuestionsAndAnswers(ICollection<RSRQuestionnaireQuestionInfo> questions, RsrEarside answer)
        {
            RSRQuestionnaireQuestionInfo question = new RSRQuestionnaireQuestionInfo();
            question.Answers = new List<RSRQuestionnaireQuestionAnswerInfo>();
            question.QuestionType = RSRQuestionnaireQuestionType.SingleChoice;

            AddAnswer(RsrEarside.Left, answer, question, nameof(Resources.Strings.ROSNewRSRDefineEarsideLabelLeft));
            AddAnswer(RsrEarside.Both, answer, question, nameof(Resources.Strings.ROSNewRSRDefineEarsideLabelBoth));
            AddAnswer(RsrEarside.Right, answer, question, nameof(Resources.Strings.ROSNewRSRDefineEarsideLabelRight));

            questions.Add(question);

            return question;
        }

        private static void AddAnswer(RsrEarside value, RsrEarside selectedAnswer, RSRQuestionnaireQuestionInfo question, string textId)
        {
            RSRQuestionnaireQuestionAnswerInfo answerInfo = new RSRQuestionnaireQuestionAnswerInfo();
            answerInfo.AnswerType = RSRQuestionnaireQuestionAnswerType.Textual;
            answerInfo.TextualAnswerFallback = Resources.Strings.ResourceManager.GetString(textId);
            answerInfo.TextualAnswerId = textId;
            answerInfo.IsSelectedAnswer = value == selectedAnswer;
            question.Answers.Add(answerInfo);
        }

        /// <summary>
        /// With no paired instruments, all three toggles are disabled. With one, Both is disabled
        /// and so is the side it doesn't cover: a left instrument disables Right, and any other
        /// side disables Left. With two or more, the toggles are left as they are. For example, a
        /// single right instrument leaves only Right enabled.
        /// </summary>
        private void ConfigureChoicesEnabledState()
        {
            IHearingInstrument[] hearingInstruments = Mvx.IoCProvider.GetSingleton<IHearingModel>().CurrentHearingSystem.GetPairedHearingInstruments().ToArray();
            if (hearingInstruments == null || hearingInstruments.Length < 1)
            {
                LeftChoice.IsEnabled = false;
                BothChoice.IsEnabled = false;
                RightChoice.IsEnabled = false;
                return;
            }

            if (hearingInstruments.Length < 2)
            {
                if (hearingInstruments.First().Side == HearingInstrumentSide.Left)
                {
                    RightChoice.IsEnabled = false;
                }
                else
                {
                    LeftChoice.IsEnabled = false;
                }
                BothChoice.IsEnabled = false;
            }
        }
    }
}
