/*
 * Builds a page in a sequenced flow where the user says when the problem happens: in certain
 * environments, with specific sounds, or all the time. The first two categories hold child
 * choices. Continue is allowed once any page element is selected. Before navigation, the selected
 * category's value is written to StateData together with a display summary line and a test-ID
 * result line. The static methods rebuild the same options as a single-choice questionnaire
 * question with the chosen answer flagged. Phone-call and streaming-audio environments appear in
 * both places only when an instrument of the current hearing system reports mix-in support.
 */
using Gandalf.Classes;
using Gandalf.NavigationFlow;
using Gandalf.ROS.Common;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Pages;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using CyveZo.App.Model;
using CyveZo.Test;
using CyveZo.XPlatform.CloudCommonData;
using CyveZo.XPlatform.CloudCommonData.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Gandalf.ROS.RSR
{
    [NavigationFlow(isSequence: true)]
    public class DefineWhenViewModel : SelectionManagerViewModel<PageViewModelInitArguments>
    {
        /// <summary>
        /// These five environment choices are always offered. CreateEnvironments copies them into a
        /// new list, so adding the mix-in extras never changes this array. Their order matches the
        /// answer order in AddEnvironment, so keep the two in step.
        /// </summary>
        private ChoicePageElementViewModel<RsrWhenDefinition>[] defaultEnvironments = new ChoicePageElementViewModel<RsrWhenDefinition>[]
        {
            new ChoicePageElementViewModel<RsrWhenDefinition>(new StringsIds(nameof(Resources.Strings.ROSNewRSRDefineWhenLabelOptionInCertainEnvironmentsQuiet)), RsrWhenDefinition.EnvironmentQuiet),
            new ChoicePageElementViewModel<RsrWhenDefinition>(new StringsIds(nameof(Resources.Strings.ROSNewRSRDefineWhenLabelOptionInCertainEnvironmentsSmallGroup)), RsrWhenDefinition.EnvironmentSmallGroupOfPeople),
            new ChoicePageElementViewModel<RsrWhenDefinition>(new StringsIds(nameof(Resources.Strings.ROSNewRSRDefineWhenLabelOptionInCertainEnvironmentsNoise)), RsrWhenDefinition.EnvironmentNoise),
            new ChoicePageElementViewModel<RsrWhenDefinition>(new StringsIds(nameof(Resources.Strings.ROSNewRSRDefineWhenLabelOptionInCertainEnvironmentsOutdoors)), RsrWhenDefinition.EnvironmentOutdoors),
            new ChoicePageElementViewModel<RsrWhenDefinition>(new StringsIds(nameof(Resources.Strings.ROSNewRSRDefineWhenLabelOptionInCertainEnvironmentsListeningToMusic)), RsrWhenDefinition.EnvironmentListeningToMusic)
        };

        /// <summary>
        /// Unlike the environments, this array is handed straight to the sounds header without a
        /// copy. Its order matches the answer order written by AddSounds.
        /// </summary>
        private ChoicePageElementViewModel<RsrWhenDefinition>[] sounds = new ChoicePageElementViewModel<RsrWhenDefinition>[]
        {
            new ChoicePageElementViewModel<RsrWhenDefinition>(new StringsIds(nameof(Resources.Strings.ROSNewRSRDefineWhenLabelOptionSoundsLoud)), RsrWhenDefinition.SoundsLoud),
            new ChoicePageElementViewModel<RsrWhenDefinition>(new StringsIds(nameof(Resources.Strings.ROSNewRSRDefineWhenLabelOptionSoundsSoft)), RsrWhenDefinition.SoundsSoft),
            new ChoicePageElementViewModel<RsrWhenDefinition>(new StringsIds(nameof(Resources.Strings.ROSNewRSRDefineWhenLabelOptionSoundsSpeech)), RsrWhenDefinition.SoundsSpeech),
            new ChoicePageElementViewModel<RsrWhenDefinition>(new StringsIds(nameof(Resources.Strings.ROSNewRSRDefineWhenLabelOptionSoundsOwnVoice)), RsrWhenDefinition.SoundsOwnVoice),
            new ChoicePageElementViewModel<RsrWhenDefinition>(new StringsIds(nameof(Resources.Strings.ROSNewRSRDefineWhenLabelOptionSoundsWind)), RsrWhenDefinition.SoundsWind)
        };

        /// <summary>
        /// Read only by CreateEnvironments. ShowMixInQuestions treats a null model as having no
        /// mix-in support.
        /// </summary>
        private IHearingModel hearingModel;
        public DefineWhenViewModel(IMvxNavigationService navigationService, IHearingModel hearingModel) : base(navigationService)
        {
            this.hearingModel = hearingModel;
            // Buttons are added in display order: cancel with confirmation, previous, then
            // continue to DefineSeverityViewModel.
            Footer.AddButton(CreateRsrCancelButtonWithConfirmation());
            Footer.AddButton(CreateGoToPreviousButton());
            Footer.AddButton(CreateContinueButton<DefineSeverityViewModel>(includeIcon: true));

            // PageElements is passed as a delegate, so each check reads the current elements
            // rather than whatever existed while the constructor ran.
            NavigationStrategy = new AnySelectedItemStrategy(() => PageElements);
        }

        protected override Task<PageElementViewModel[]> CreateItems()
        {
            // The first element is a caption header with an empty text. The two category headers
            // carry Undefined as their own value plus child choices. The all-the-time header has
            // no children and carries AllThetime. NavigationWillOccur later looks only at these
            // three headers.
            return Task.FromResult(new List<PageElementViewModel>
            {
                MessagePageElementViewModel.CreateCaptionHeaderWithText(new StringsIds()),
                MessagePageElementViewModel.CreateCaptionHeaderWithText(new StringsIds(nameof(Resources.Strings.ROSNewRSRDefineWhenLabelHeaderMessage)).ToUpper()),
                MessagePageElementViewModel.CreateHeaderMessageWithText(new StringsIds(nameof(Resources.Strings.ROSNewRSRDefineWhenLabelSubHeaderMessage))),

                new MultipleChoiceHeaderPageElementViewModel<RsrWhenDefinition>(new StringsIds(nameof(Resources.Strings.ROSNewRSRDefineWhenLabelOptionInCertainEnvironments)), RsrWhenDefinition.Undefined, CreateEnvironments()){},
                new MultipleChoiceHeaderPageElementViewModel<RsrWhenDefinition>(new StringsIds(nameof(Resources.Strings.ROSNewRSRDefineWhenLabelOptionWithSpecificSounds)), RsrWhenDefinition.Undefined, sounds){},
                new MultipleChoiceHeaderPageElementViewModel<RsrWhenDefinition>(new StringsIds(nameof(Resources.Strings.ROSNewRSRDefineWhenLabelOptionAllTheTime)), RsrWhenDefinition.AllThetime){},
                
            }.ToArray());
        }

        private ChoicePageElementViewModel<RsrWhenDefinition>[] CreateEnvironments()
        {
            // Copying defaultEnvironments keeps the shared field at its five entries even when two
            // more are appended below.
            List<ChoicePageElementViewModel<RsrWhenDefinition>> environments = new List<ChoicePageElementViewModel<RsrWhenDefinition>>(defaultEnvironments);

            if (ShowMixInQuestions(hearingModel))
            {
                environments.Add(new ChoicePageElementViewModel<RsrWhenDefinition>(new StringsIds(nameof(Resources.Strings.ROSNewRSRDefineWhenLabelOptionInCertainEnvironmentsInPhoneCall)), RsrWhenDefinition.EnvironmentPhoneCall));
                environments.Add(new ChoicePageElementViewModel<RsrWhenDefinition>(new StringsIds(nameof(Resources.Strings.ROSNewRSRDefineWhenLabelOptionInCertainEnvironmentsStreamingAudio)), RsrWhenDefinition.EnvironmentStreamingAudio));
            }
            return environments.ToArray();
        }
        protected override void NavigationWillOccur()
        {
            // First throws if no multiple-choice header reports IsSelected, so this relies on a
            // header being selected by the time navigation happens.
            MultipleChoiceHeaderPageElementViewModel<RsrWhenDefinition> selectedCategory =
                PageElements.First(x => x is MultipleChoiceHeaderPageElementViewModel<RsrWhenDefinition> && ((MultipleChoiceHeaderPageElementViewModel<RsrWhenDefinition>)x).IsSelected) as MultipleChoiceHeaderPageElementViewModel<RsrWhenDefinition>;

            StateData.WhenDefinition = selectedCategory.SelectedValue;

            // The label is the header text, with the child's text appended after ": " when a child
            // is chosen. For example, the sounds header with the wind child gives "<sounds label>:
            // <wind label>".
            StringsIds labelText = selectedCategory.Text.Text;
            if (selectedCategory.SelectedChild != null)
            {
                labelText += ": " + selectedCategory.SelectedChild.Text.Text;
            }

            StringsIds summaryText = StateData.CreateSummaryLine(labelText);
            // The result line pairs UITestIDs.RsrWhen with the enum name of the value, such as
            // "SoundsWind".
            StringsIds resultText = StateData.CreateSummaryLine(new StringsIds(UITestIDs.RsrWhen, selectedCategory.SelectedValue.ToString()));

            // Keying by this type stores the summary under this step, separate from the other
            // steps in the flow.
            StateData.SetSummaryForOwner(typeof(DefineWhenViewModel), summaryText, resultText);
        }

        protected override string LeaveView() => "WhenIsItOccuring";

        /// <summary>
        /// Always appends exactly one single-choice question whose title is the header resource's
        /// value. Its answers are the whole group that the answer belongs to, with only the
        /// matching entry flagged. Undefined adds the question with zero answers.
        /// </summary>
        internal static void AddQuestionsAndAnswers(ICollection<RSRQuestionnaireQuestionInfo> questions, RsrWhenDefinition answer)
        {
            RSRQuestionnaireQuestionInfo question = new RSRQuestionnaireQuestionInfo();
            question.Answers = new List<RSRQuestionnaireQuestionAnswerInfo>();
            question.QuestionType = RSRQuestionnaireQuestionType.SingleChoice;
            question.TitleId = Resources.Strings.ROSNewRSRDefineWhenLabelHeaderMessage;

            // For example, SoundsSoft goes to AddSounds and yields five sound answers, with only
            // Soft marked selected. Enum values not listed here add no answers.
            switch (answer)
            {
                case RsrWhenDefinition.AllThetime:
                    AddAllTheTime(question);
                    break;
                case RsrWhenDefinition.EnvironmentQuiet:
                case RsrWhenDefinition.EnvironmentSmallGroupOfPeople:
                case RsrWhenDefinition.EnvironmentOutdoors:
                case RsrWhenDefinition.EnvironmentListeningToMusic:
                case RsrWhenDefinition.EnvironmentNoise:
                case RsrWhenDefinition.EnvironmentPhoneCall:
                case RsrWhenDefinition.EnvironmentStreamingAudio:
                    AddEnvironment(answer, question);
                    break;
                case RsrWhenDefinition.SoundsLoud:
                case RsrWhenDefinition.SoundsSoft:
                case RsrWhenDefinition.SoundsSpeech:
                case RsrWhenDefinition.SoundsOwnVoice:
                case RsrWhenDefinition.SoundsWind:
                    AddSounds(answer, question);
                    break;
                case RsrWhenDefinition.Undefined:
                    break;
            }

            questions.Add(question);
        }

        /// <summary>
        /// The all-the-time group has only this one answer, so it is always marked selected.
        /// </summary>
        private static void AddAllTheTime(RSRQuestionnaireQuestionInfo question)
        {
            RSRQuestionnaireQuestionAnswerInfo answerInfo = new RSRQuestionnaireQuestionAnswerInfo();
            answerInfo.AnswerType = RSRQuestionnaireQuestionAnswerType.Textual;
            answerInfo.TextualAnswerFallback = Resources.Strings.ResourceManager.GetString(nameof(Resources.Strings.ROSNewRSRDefineWhenLabelOptionAllTheTime));
            answerInfo.TextualAnswerId = nameof(Resources.Strings.ROSNewRSRDefineWhenLabelOptionAllTheTime);
            answerInfo.IsSelectedAnswer = true;
            question.Answers.Add(answerInfo);
        }

        /// <summary>
        /// Produces five answers, or seven when mix-in is supported. This method is static, so the
        /// hearing model comes from the IoC container instead of the instance field. If the answer
        /// is EnvironmentPhoneCall but mix-in is unsupported here, the five answers are written and
        /// none is flagged.
        /// </summary>
        private static void AddEnvironment(RsrWhenDefinition answer, RSRQuestionnaireQuestionInfo question)
        {
            AddAnswer(RsrWhenDefinition.EnvironmentQuiet, answer, question, nameof(Resources.Strings.ROSNewRSRDefineWhenLabelOptionInCertainEnvironmentsQuiet));
            AddAnswer(RsrWhenDefinition.EnvironmentSmallGroupOfPeople, answer, question, nameof(Resources.Strings.ROSNewRSRDefineWhenLabelOptionInCertainEnvironmentsSmallGroup));
            AddAnswer(RsrWhenDefinition.EnvironmentNoise, answer, question, nameof(Resources.Strings.ROSNewRSRDefineWhenLabelOptionInCertainEnvironmentsNoise));
            AddAnswer(RsrWhenDefinition.EnvironmentOutdoors, answer, question, nameof(Resources.Strings.ROSNewRSRDefineWhenLabelOptionInCertainEnvironmentsOutdoors));
            AddAnswer(RsrWhenDefinition.EnvironmentListeningToMusic, answer, question, nameof(Resources.Strings.ROSNewRSRDefineWhenLabelOptionInCertainEnvironmentsListeningToMusic));
            if (ShowMixInQuestions(Mvx.IoCProvider.GetSingleton<IHearingModel>()))
            {
                AddAnswer(RsrWhenDefinition.EnvironmentPhoneCall, answer, question, nameof(Resources.Strings.ROSNewRSRDefineWhenLabelOptionInCertainEnvironmentsInPhoneCall));
                AddAnswer(RsrWhenDefinition.EnvironmentStreamingAudio, answer, question, nameof(Resources.Strings.ROSNewRSRDefineWhenLabelOptionInCertainEnvironmentsStreamingAudio));
            }

        }

        private static void AddSounds(RsrWhenDefinition answer, RSRQuestionnaireQuestionInfo question)
        {
            AddAnswer(RsrWhenDefinition.SoundsLoud, answer, question, nameof(Resources.Strings.ROSNewRSRDefineWhenLabelOptionSoundsLoud));
            AddAnswer(RsrWhenDefinition.SoundsSoft, answer, question, nameof(Resources.Strings.ROSNewRSRDefineWhenLabelOptionSoundsSoft));
            AddAnswer(RsrWhenDefinition.SoundsSpeech, answer, question, nameof(Resources.Strings.ROSNewRSRDefineWhenLabelOptionSoundsSpeech));
            AddAnswer(RsrWhenDefinition.SoundsOwnVoice, answer, question, nameof(Resources.Strings.ROSNewRSRDefineWhenLabelOptionSoundsOwnVoice));
            AddAnswer(RsrWhenDefinition.SoundsWind, answer, question, nameof(Resources.Strings.ROSNewRSRDefineWhenLabelOptionSoundsWind));
        }

        /// <summary>
        /// The fallback text is looked up by resource key through the resource manager, while the
        /// key itself is kept as TextualAnswerId. The answer is flagged only when its value equals
        /// the selected one.
        /// </summary>
        private static void AddAnswer(RsrWhenDefinition value, RsrWhenDefinition selectedAnswer, RSRQuestionnaireQuestionInfo question, string textId)
        {
            RSRQuestionnaireQuestionAnswerInfo answerInfo = new RSRQuestionnaireQuestionAnswerInfo();
            answerInfo.AnswerType = RSRQuestionnaireQuestionAnswerType.Textual;
            answerInfo.TextualAnswerFallback = Resources.Strings.ResourceManager.GetString(textId);
            answerInfo.TextualAnswerId = textId;
            answerInfo.IsSelectedAnswer = value == selectedAnswer;
            question.Answers.Add(answerInfo);
        }

        /// <summary>
        /// With a null model this returns false. With a model, it returns true if any instrument
        /// supports mix-in, so an empty instrument list also gives false.
        /// </summary>
        private static bool ShowMixInQuestions(IHearingModel internalHearingModel)
        {
            if(internalHearingModel == null)
            {
                return false;
            }

            return internalHearingModel.CurrentHearingSystem.Instruments.Any(x => x.MixInSupported);
        }
    }
}
