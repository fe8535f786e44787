using System;
using System.Collections.Generic;

namespace CyveZo.XPlatform.CloudCommonData.Models
{
    /// <summary>
    /// The questionnaire of a remote service request: the questions the user answered.
    /// </summary>
    public class RSRQuestionnaireInfo
    {
        public string LanguageId { get; set; }

        public DateTimeOffset CreatedDate { get; set; } = DateTimeOffset.Now;

        public string Launcher { get; set; }

        public List<RSRQuestionnaireQuestionInfo> Questions { get; set; } = new List<RSRQuestionnaireQuestionInfo>();
    }
}
