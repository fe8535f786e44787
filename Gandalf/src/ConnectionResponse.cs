/*
 * Result of a connection attempt. The constructor throws if a failed attempt has the issue None; a
 * successful attempt accepts any issue.
 */
using System;
namespace Gandalf
{
	public class ConnectionResponse
	{
		public ConnectionResponse(bool didConnect, SessionConnectionIssue connectionIssue)
		{
			if(!didConnect && connectionIssue == SessionConnectionIssue.None)
			{
				throw new ArgumentException("Issue cannot be none", nameof(connectionIssue));
			}

			DidConnect = didConnect;
			ConnectionIssue = connectionIssue;
		}

		public bool DidConnect { get; }
		public SessionConnectionIssue ConnectionIssue { get; }
	}
}
