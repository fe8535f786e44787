using System.Collections.Generic;

namespace Questionnaire
{
    /// <summary>
    /// Model for submitting an answer to a question or requesting the next question.
    /// </summary>
    public class QuestionnaireModel
    {
        #region Constructor

        /// <summary>
        /// Questions starts empty rather than null, so items can be added straight away; the setter
        /// can still replace the list with null.
        /// </summary>
        public QuestionnaireModel()
        {
            Questions = new List<QuestionModel>();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Nothing in this class checks these questions or their answers for consistency.
        /// </summary>
        public List<QuestionModel> Questions { get; set; }

        public bool AllowAccessToDataOnMyApp { get; set; }
        #endregion
    }

    /// <summary>
    /// Representing a question and associated answers.
    /// </summary>
    public class QuestionModel
    {
        #region Constructor

        /// <summary>
        /// Answers starts empty rather than null; an empty list is a question with no answers to
        /// pick.
        /// </summary>
        public QuestionModel()
        {
            Answers = new List<AnswerModel>();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The language dependant title of the question.
        /// </summary>
        public string TitleId { get; set; }

        /// <summary>
        /// Unique identification for this particular question.
        /// </summary>
        public string QuestionId { get; set; }

        /// <summary>
        /// List of posssible answers, if any.
        /// </summary>
        public List<AnswerModel> Answers { get; set; }

        /// <summary>
        /// Specifies the minimum number of answers possible to pick for this question.
        /// </summary>
        public int MinimumAnswerCount { get; set; }

        /// <summary>
        /// Specifies the maximum number of answers possible to pick for this question.
        /// </summary>
        public int MaximumAnswerCount { get; set; }

        /// <summary>
        /// Optionally specifies an index for the answer which should be preselected. Or null.
        /// </summary>
        public int? DefaultAnswerIndex { get; set; }

        /// <summary>
        /// The next question of this questionnaire.
        /// </summary>
        public QuestionModel NextQuestion { get; set; }

        /// <summary>
        /// Nothing here checks that MinimumAnswerCount stays at or below MaximumAnswerCount, or
        /// that DefaultAnswerIndex falls inside Answers.
        /// </summary>
        public string NextTextId { get; set; }
        #endregion


    }
}
