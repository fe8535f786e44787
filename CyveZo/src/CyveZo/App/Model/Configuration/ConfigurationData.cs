using System.Collections.Generic;

namespace CyveZo.App.Model.Configuration
{
	/// <summary>
	/// The app's run-time configuration: cloud endpoint and environment, analytics intervals and
	/// logging. Optional values left null keep their defaults.
	/// </summary>
	public class ConfigurationData
	{
		public string EndpointDiscoveryServiceUrl { get; set; }
		public string GnOsCloudEnvironment { get; set; }
		public Dictionary<string, string> SubscriptionKeys { get; set; } = new Dictionary<string, string>();
		public long AdlSendInterval { get; set; }
		public double? NudgingSpeedFactor { get; set; }
		public double? NPSSpeedFactor { get; set; }
		public bool? NPSEnabled { get; set; }
		public bool IsTestViewEnabled { get; set; }
		public bool? DebugMode { get; set; }
		public bool? LogToFile { get; set; }
		public bool? LogToConsole { get; set; }
		public string LogLevel { get; set; }

		/// <summary>Asks for the log files to be deleted when this configuration is loaded.</summary>
		public bool ClearAllLogFiles { get; set; }

		/// <summary>When set, the configuration is kept and used again at the next start.</summary>
		public bool PersistentConfiguration { get; set; }
	}
}
