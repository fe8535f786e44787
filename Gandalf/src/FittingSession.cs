/*
 * Pairs the left and right hearing aids and works out an overall status once, at construction. The
 * status is "Error" if either side's status is null, empty or whitespace, and "Connected"
 * otherwise, whatever the non-blank text is.
 */
using RemoteCommunication;
using RSCommonModels = RemoteCommunication.Domain.Common.CommonModels;

namespace Gandalf
{
    public class FittingSession
	{
		public FittingSession(
			HearingAid leftHearingAid, HearingAid rightHearingAid)
		{
            LeftHearingAid = leftHearingAid;
			RightHearingAid = rightHearingAid;
			ConnectionStatus = RetrieveConnectionStatus(LeftHearingAid.ConnectionStatus, RightHearingAid.ConnectionStatus);
        }

		private string RetrieveConnectionStatus(string leftConnectionStatus, string rightConnectionStatus)
        {
			return string.IsNullOrWhiteSpace(leftConnectionStatus) || string.IsNullOrWhiteSpace(rightConnectionStatus) ? "Error" : "Connected";
        }

		public HearingAid LeftHearingAid { get; }
		public HearingAid RightHearingAid { get; }
		public string ConnectionStatus { get; }
    }
}
