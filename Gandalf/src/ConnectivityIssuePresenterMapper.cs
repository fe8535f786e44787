/*
 * Maps a connection issue to text for the user. Only NoNetwork and AuthorizationFailure have
 * messages; every other value, including None, gives null.
 */
namespace Gandalf
{
    public static class ConnectivityIssuePresenterMapper
	{
		public static string GetText(SessionConnectionIssue sessionConnectionIssue)
		{
            switch (sessionConnectionIssue)
			{
				case SessionConnectionIssue.NoNetwork:
					return "Connection issues. Check your network connection!";
				case SessionConnectionIssue.AuthorizationFailure:
					return "Authorization failure.";
				default:
					return null;
			}
        }
	}
}
