/*
 * Fixed holder of the API key, session ID and user token that SessionIDsGenerator produces.
 */
namespace Gandalf
{
	public class SessionIDs
	{
		public SessionIDs(string apiKey, string sessionID, string userToken)
		{
			APIKey = apiKey;
			SessionID = sessionID;
			UserToken = userToken;
		}

		public string APIKey { get; }
		public string SessionID { get; }
		public string UserToken { get; }
	}
}
