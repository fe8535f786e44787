using System;

namespace CyveZo.App.Model.Auracast.Manager
{
	/// <summary>
	/// Settings of the Auracast manager.
	/// </summary>
	public class AuracastManagerConfiguration
	{
		/// <summary>How long a scan runs before it stops by itself.</summary>
		public TimeSpan ScanTimeout { get; set; } = TimeSpan.FromSeconds(30);
	}
}
