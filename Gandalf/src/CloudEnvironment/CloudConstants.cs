// ReSharper disable ClassNeverInstantiated.Global

namespace Gandalf.CloudEnvironment;

public static class CloudConstants
{
	/// <summary>
	/// These are const values, so they are compiled into each assembly that reads them, and
	/// changing them requires rebuilding those callers.
	/// </summary>
	public const string GNOS_ENVIRONMENT = "prd";
	public const string ENDPOINT_DISCOVERY_SERVICE_URL = "https://endpoints.online-services.example";
}
