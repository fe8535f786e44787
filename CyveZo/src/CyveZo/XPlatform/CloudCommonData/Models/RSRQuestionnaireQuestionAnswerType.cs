namespace CyveZo.XPlatform.CloudCommonData.Models
{
    /// <summary>
    /// Answer kinds for questionnaire questions; Textual, value 0, is the default.
    /// </summary>
    public enum RSRQuestionnaireQuestionAnswerType
    {
        Textual,
        TextAnswer,
        OneChoice,
        Severity,
        Other,
    }
}
