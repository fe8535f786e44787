namespace CyveZo.XPlatform.CloudCommonData.Models
{
    /// <summary>
    /// Question kinds for questionnaires; Text, value 0, is the default.
    /// </summary>
    public enum RSRQuestionnaireQuestionType
    {
        Text,
        SingleChoice,
        MultipleChoice,
        MultipleChoiceAnswerWithSubAnswers,
    }
}
