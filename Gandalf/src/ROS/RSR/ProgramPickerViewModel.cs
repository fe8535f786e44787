/*
 * Multi-select picker listing an "All programs" choice followed by one choice per program found on
 * the paired hearing instruments. GetPrograms gathers manual, then streaming, then auto programs
 * from each instrument, removes duplicate program indexes, and keeps each program according to the
 * numeric value of its index. AddQuestionsAndAnswers turns selected values into a multiple-choice
 * questionnaire question, and the All value -1 expands to every listed program. Choice position 0
 * is reserved for All, which AllPrograms and Programs rely on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Gandalf.Classes;
using Gandalf.Managers;
using Gandalf.ViewModels;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Pages;
using CyveZo.App.Common;
using CyveZo.App.Model;
using CyveZo.XPlatform.CloudCommonData;
using CyveZo.XPlatform.CloudCommonData.Models;
using Resources;

namespace Gandalf.ROS.RSR
{
    public class ProgramPickerViewModel : BasePickerViewModel<int>
    {
        /// <summary>
        /// Value of the All choice. AddQuestionsAndAnswers matches it against every program.
        /// </summary>
        const int AllProgramsIndex = -1;

        public ProgramPickerViewModel()
        {
            SelectionManager.AllowMultiSelect = true;

            // Added before any program so that it sits at Choices[0].
            CreateAndAddChoice(new StringsIds("ROSNewRSRProgramPickerButtonAllPrograms"), AllProgramsIndex, null, null, 0);

            foreach (var info in GetPrograms())
                AddProgram(info);
            // Set only after all choices have been created.
            AllPrograms.ClearsSelectionOnSelect = true;
        }
        
        void AddProgram(ProgramChoiceInfo info)
        {
            // The program name is wrapped in a StringsIds tagged with UITestIDs.ProgramName. The
            // program's index is the choice value.
            CreateAndAddChoice(new StringsIds(UITestIDs.ProgramName, info.Name), info.ProgIdx, info.Icon, null, info.EnvironmentID);
        }

        /// <summary>
        /// Resolves the managers on every call, and AddQuestionsAndAnswers calls it once per
        /// selected value. An index is recorded before filtering. So when the first instrument's
        /// program at an index fails its check, the same index on later instruments is not tried.
        /// </summary>
        static IEnumerable<ProgramChoiceInfo> GetPrograms()
        {
            List<ProgramChoiceInfo> programs = new List<ProgramChoiceInfo>();

            IProgramManager programMgr = MvvmCross.Mvx.IoCProvider.Resolve<IProgramManager>();
            IHearingModel hearingModel = Singleton.Get<IHearingModel>().Result;
            HashSet<ProgramIndex> indexes = new HashSet<ProgramIndex>();

            foreach (IHearingInstrument hi in hearingModel.CurrentHearingSystem.GetPairedHearingInstruments())
            {
                List<IProgram> programsArg = hi.ManualPrograms.ToList();
                programsArg.AddRange(hi.StreamingPrograms);
                programsArg.AddRange(hi.AutoPrograms);
                
                foreach (IProgram prog in programsArg)
                {
                    if (indexes.Contains(prog.Index))
                        continue;
                    indexes.Add(prog.Index);
                    // The numeric index value chooses the branch. Values below 4 need IsFitted.
                    // Value 4 and values above 10 match no branch and are never listed. Value 5 is
                    // always skipped. Values 6 to 8 need IsAvailable.
                    int progType = Convert.ToInt32(prog.Index);

                    // Supplies the choice value, the icon and, for values 9 and 10, the name.
                    ProgramInformation progInfo = programMgr.GetProgram(prog);

                    if (progType < 4)
                    {
                        if (prog.IsFitted)
                        {
                            programs.Add(new ProgramChoiceInfo { Name = prog.Name, ProgIdx = progInfo.Index, Icon = progInfo.IconExtraSmall, EnvironmentID = prog.UnifiedEnvironmentId});
                        }
                    }
                    else if (progType == 5)
                    {
                        continue;
                    }
                    else if ((progType >= 6) && (progType <= 8))
                    {
                        if (prog.IsAvailable)
                        {
                            programs.Add(new ProgramChoiceInfo { Name = prog.Name, ProgIdx = progInfo.Index, Icon = progInfo.IconExtraSmall, EnvironmentID = prog.UnifiedEnvironmentId});
                        }
                    }
                    else if (progType == 9)
                    {
                        // Value 9 is listed only when neither RunningOnDroid nor the instrument's
                        // MixInSupported is true, and it uses the name progInfo.NameHi.
                        if (!hearingModel.RunningOnDroid && !hi.MixInSupported)
                        {
                            programs.Add(new ProgramChoiceInfo { Name = progInfo.NameHi, ProgIdx = progInfo.Index, Icon = progInfo.IconExtraSmall, EnvironmentID = prog.UnifiedEnvironmentId});
                        }
                    }
                    else if (progType == 10)
                    {
                        if (!hi.MixInSupported)
                        {
                            // The name is looked up in the Strings resources using progInfo.Name
                            // as the key, falling back to prog.Name when no resource is found.
                            programs.Add(new ProgramChoiceInfo { Name = Strings.ResourceManager.GetString(progInfo.Name) ?? prog.Name, ProgIdx = progInfo.Index, Icon = progInfo.IconExtraSmall, EnvironmentID = prog.UnifiedEnvironmentId});
                        }
                    }
                }
            }
            return programs;
        }

        /// <summary>
        /// Plain value carrier between GetPrograms and the choice and answer builders.
        /// </summary>
        struct ProgramChoiceInfo
        {
            public string Name { get; set; }
            public int ProgIdx { get; set; }
            public string Icon { get; set; }
            public uint EnvironmentID { get; set; }
        }
        
        /// <summary>
        /// Relies on the constructor having added All first.
        /// </summary>
        public ToggleViewModel<int> AllPrograms => Choices[0];

        public IEnumerable<ToggleViewModel<int>> Programs
        {
            get
            {
                // Starts at 1 to leave out the All choice.
                for (int i = 1; i < Choices.Count; i++)
                {
                    yield return Choices[i];
                }
            }
        }
        
        /// <summary>
        /// Indexes by position, not by choice value. So -1 returns null even though it is the All
        /// value, and any position past the end also returns null.
        /// </summary>
        public ToggleViewModel this[int index]
        {
            get
            {
                if (index >= 0 && Choices.Count > index)
                {
                    return Choices[index];
                }

                return null;
            }
        }

        /// <summary>
        /// Answers follow the order of the selected values, and within each value the GetPrograms
        /// order. A value given twice, or alongside -1, adds the same program again. An empty
        /// selection still adds a question with no answers. The question is both added to the
        /// collection and returned.
        /// </summary>
        public static RSRQuestionnaireQuestionInfo AddQuestionsAndAnswers(ICollection<RSRQuestionnaireQuestionInfo> questions, IEnumerable<int> answer)
        {
            RSRQuestionnaireQuestionInfo question = new RSRQuestionnaireQuestionInfo()
            {
                Answers = new List<RSRQuestionnaireQuestionAnswerInfo>(),
                QuestionType = RSRQuestionnaireQuestionType.MultipleChoice
            };

            foreach (var progIdx in answer)
            {
                foreach(var info in GetPrograms())
                {
                    if(info.ProgIdx == progIdx || progIdx == AllProgramsIndex)
                        AddAnswer(question, info.Name, info.Icon);
                }
            }
            questions.Add(question);
            return question;
        }
            
        /// <summary>
        /// Each answer is marked selected. The program name goes in TextualAnswerFallback, while
        /// TextualAnswerId is the fixed "N/A".
        /// </summary>
        static void AddAnswer(RSRQuestionnaireQuestionInfo question, string text, string iconId)
        {
            var answerInfo = new RSRQuestionnaireQuestionAnswerInfo();
            answerInfo.AnswerType = RSRQuestionnaireQuestionAnswerType.TextAnswer;
            answerInfo.TextualAnswerFallback = text;
            answerInfo.TextualAnswerId = "N/A";
            answerInfo.IsSelectedAnswer = true;
            answerInfo.IconId = iconId;
            question.Answers.Add(answerInfo);
        }
    }
}
