/*
 * Takes session IDs from the embedded local resource when LocalSessionIDsLoader finds it, reading
 * it once in the constructor. Without the resource the three fields stay null, and GenerateIDs
 * returns SessionIDs that hold nulls.
 */
using CyveZo.App.Model;

namespace Gandalf
{
    public class SessionIDsGenerator : ISessionIDsGenerator
    {
        public SessionIDsGenerator(IHearingModel hearingModel)
        {
            var localIDsLoader = new LocalSessionIDsLoader();
            if (localIDsLoader.ContainsLocalConfFile)
            {
                var ids = localIDsLoader.GetLocalIDs();
                APIKey = ids.APIKey;
                SessionID = ids.SessionID;
                UserToken = ids.UserToken;
                return;
            } 
        }

        private readonly string APIKey;
        private readonly string SessionID;
        private readonly string UserToken;

        public SessionIDs GenerateIDs()
        {
            return new SessionIDs(APIKey, SessionID, UserToken);
        }
	}
}
