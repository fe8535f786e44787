using System.IO;
using System.Reflection;
using CyveZo.App.Model.Configuration;
using Gandalf.BuildTime;
using Newtonsoft.Json;
using Resources;

namespace Gandalf.Brands
{
    /// <summary>
    /// Configuration load.
    /// </summary>
    /// <remarks>
    /// Most common set should be provided in ConfigurationData from CyveZo.App.Model
    /// </remarks>
    /// <seealso cref="ConfigurationData"/>
    public static class Config
    {
        /// <summary>
        /// Most common set lives in ConfigurationData from CyveZo.App.Model
        /// </summary>
        /// <value>The default configuration.</value>
        /// <seealso cref="ConfigurationData"/>
        public static ConfigurationData DefaultConfiguration
        {
            get
            {
                // A new instance is built on each get, so changes to a returned copy never affect
                // later reads.
                var defaultconf = new ConfigurationData()
                {
                    EndpointDiscoveryServiceUrl = "https://endpoints.hearingcloud.example",
                    GnOsCloudEnvironment = "prd",
                    SubscriptionKeys = GandalfJenkinsConstants.SubscriptionKeys,
                    AdlSendInterval = 1440L, //30 minutes is too frequent for prd, only login events should go every 30 min.
                    NudgingSpeedFactor = 1.0,
                    NPSSpeedFactor = 1.0,
                    NPSEnabled = Brands.CommonCheckerJSON.CommonBrandData?.IsNPSEnabled ?? false,
                    IsTestViewEnabled = false
                };
                return defaultconf;
            }
        }

        /// <summary>
        /// The resource is read from the assembly that holds Strings; a wrong name gives a null
        /// stream and StreamReader throws ArgumentNullException.
        /// </summary>
        public static TConfig LoadJson<TConfig>(string resource)
        {
            using (StreamReader reader = new StreamReader(typeof(Strings).GetTypeInfo().Assembly.GetManifestResourceStream(resource)))
            {
                var json = reader.ReadToEnd();
                return JsonConvert.DeserializeObject<TConfig>(json);
            }
        }
    }
}
