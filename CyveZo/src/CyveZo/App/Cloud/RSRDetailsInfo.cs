using System;
using CyveZo.XPlatform.CloudCommonData.Models;

namespace CyveZo.App.Cloud
{
    /// <summary>
    /// The details of a remote service request: the questionnaire sent and the reply.
    /// </summary>
    public class RSRDetailsInfo
    {
        public DateTimeOffset Date { get; set; }

        public string DispenserMsg { get; set; }

        public RSRStatus Status { get; set; }

        public RSRQuestionnaireInfo Questionnaire { get; set; }
    }
}
