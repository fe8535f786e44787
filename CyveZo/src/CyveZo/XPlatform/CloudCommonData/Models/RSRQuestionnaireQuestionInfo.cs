using System.Collections.Generic;

namespace CyveZo.XPlatform.CloudCommonData.Models
{
    /// <summary>
    /// One question of a remote service request questionnaire with its possible answers.
    /// </summary>
    public class RSRQuestionnaireQuestionInfo
    {
        public string TitleId { get; set; }

        public RSRQuestionnaireQuestionType QuestionType { get; set; }

        public List<RSRQuestionnaireQuestionAnswerInfo> Answers { get; set; } = new List<RSRQuestionnaireQuestionAnswerInfo>();
    }
}
