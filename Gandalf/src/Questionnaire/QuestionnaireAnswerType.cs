namespace Questionnaire
{
    /// <summary>
    /// The type of an answer: a simple choice (such as Yes/No), or a text the user types.
    /// </summary>
    public enum QuestionnaireAnswerType
    {
        Simple,
        TextInput
    }
}
