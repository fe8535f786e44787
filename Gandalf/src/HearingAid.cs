/*
 * Fixed side and connection status strings; FittingSession reads ConnectionStatus to work out its
 * overall status.
 */
namespace Gandalf
{
    public class HearingAid
	{
		public HearingAid(string side, string connectionStatus)
		{
			ConnectionStatus = connectionStatus;
            Side = side;
        }

		public string ConnectionStatus { get; }
        public string Side { get; }
    }
}
