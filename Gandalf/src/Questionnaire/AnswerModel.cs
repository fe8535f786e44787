namespace Questionnaire
{
    /// <summary>
    /// Representing an answer to a question.
    /// </summary>
    public class AnswerModel
    {
        #region Properties

        /// <summary>
        /// The language dependant answer
        /// </summary>
        public string TextId { get; set; }

        /// <summary>
        /// The language dependant template text of the answer
        /// </summary>
        public string TemplateTextId { get; set; }

        /// <summary>
        /// The type of the answer.
        /// </summary>
        public QuestionnaireAnswerType AnswerType { get; set; }

        /// <summary>
        /// Unique identification for this particular textual answer. Only applicable
        /// if the asnwer is simple. I.e. not a text input, a Yes/No kind of thing.
        /// </summary>
        public string TextualAnswerId { get; set; }

        /// <summary>
        /// The textual answer typed in by the user.
        /// </summary>
        public string TextualAnswer { get; set; }

        /// <summary>
        /// The numeric value of the current answer
        /// </summary>
        public float? NumericAnswer { get; set; }

        /// <summary>
        /// The boolean value of the answer.
        /// </summary>
        public bool? BooleanAnswer { get; set; }

        /// <summary>
        /// Nothing here ties IsSelected to the other answer fields or keeps the question's answer
        /// count limits.
        /// </summary>
        public bool IsSelected { get; set; }
        #endregion
    }
}
