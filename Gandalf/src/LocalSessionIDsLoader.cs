/*
 * Reads session IDs from an optional JSON resource embedded in this assembly. The constructor
 * opens the resource stream, which is null when the resource is absent, and ContainsLocalConfFile
 * reports that. GetLocalIDs reads the stream to its end and maps ApiKey, SessionID and UserToken
 * into SessionIDs.
 */
using System.Reflection;
using Newtonsoft.Json;
using System.IO;

namespace Gandalf
{
	public class LocalSessionIDsLoader
	{
		private readonly Stream Resource = null;
		private const string OpenTokIDsResources = "Gandalf.opentok_ids.json";

		public LocalSessionIDsLoader()
		{
			var assembly = typeof(LocalSessionIDsLoader).GetTypeInfo().Assembly;
			var resource = assembly.GetManifestResourceStream(OpenTokIDsResources);
			Resource = resource;
		}

		public bool ContainsLocalConfFile => Resource != null;

		public SessionIDs GetLocalIDs()
		{
			var json = new StreamReader(Resource).ReadToEnd();
			var local = JsonConvert.DeserializeObject<LocalOTIDs>(json);
			return new SessionIDs(local.ApiKey, local.SessionID, local.UserToken);
		}

		private class LocalOTIDs
		{
			public string ApiKey { get; set; }
			public string SessionID { get; set; }
			public string UserToken { get; set; }
		}
	}
}
