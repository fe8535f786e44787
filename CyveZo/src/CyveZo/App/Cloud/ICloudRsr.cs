using System.Collections.Generic;
using System.Threading.Tasks;
using CyveZo.XPlatform.CloudCommonData.Models;

namespace CyveZo.App.Cloud
{
    /// <summary>
    /// Remote service requests (RSR): the user's requests to the hearing care professional.
    /// </summary>
    public interface ICloudRsr
    {
        Task<RSRResponseInfo> SendRSRAsync(RSRQuestionnaireInfo questionnaire, Earside earSide, string title, string message);

        Task<List<RSRResponseInfo>> GetRSRStatusListAsync();

        Task<RSRDetailsInfo> GetRSRDetailsAsync(string rsrId, string hiId, string btAddress, bool includeQuestionnaire = false);
    }
}
