using System.Collections.Generic;

namespace CyveZo.XPlatform.CloudCommonData.Models
{
    /// <summary>
    /// One answer of a questionnaire question; <see cref="IsSelectedAnswer"/> marks the ones the
    /// user chose.
    /// </summary>
    public class RSRQuestionnaireQuestionAnswerInfo
    {
        public RSRQuestionnaireQuestionAnswerType AnswerType { get; set; }

        public string TextualAnswerId { get; set; }

        public string TextualAnswerFallback { get; set; }

        public string OtherAnswer { get; set; }

        public string IconId { get; set; }

        public bool IsSelectedAnswer { get; set; }
    }
}
