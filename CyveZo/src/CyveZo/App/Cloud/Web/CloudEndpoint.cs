using System;
using Persistence;

namespace CyveZo.App.Cloud.Web
{
    /// <summary>
    /// Where the cloud is reached: the CYVEZO_CLOUD_ENDPOINT environment variable, else the user
    /// setting "settings.cloud.endpoint", else the backend on this machine.
    /// </summary>
    public static class CloudEndpoint
    {
        public const string EndpointVariable = "CYVEZO_CLOUD_ENDPOINT";

        public const string EndpointSetting = "settings.cloud.endpoint";

        public const string DefaultEndpoint = "https://localhost/";

        public static Uri Resolve(IPersistenceManager persistenceManager)
        {
            var endpoint = Environment.GetEnvironmentVariable(EndpointVariable);
            if (string.IsNullOrEmpty(endpoint))
            {
                endpoint = persistenceManager?.GetUserSettingAsString(EndpointSetting, DefaultEndpoint) ?? DefaultEndpoint;
            }

            return new Uri(endpoint);
        }
    }
}
