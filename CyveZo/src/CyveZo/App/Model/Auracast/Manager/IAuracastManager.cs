using System;
using System.Threading.Tasks;
using CyveZo.App.Model.Auracast.DataModels;
using CyveZo.App.Model.Auracast.EventArgs;

namespace CyveZo.App.Model.Auracast.Manager
{
	/// <summary>
	/// Finds Auracast broadcasts and lets the hearing instruments join one.
	/// </summary>
	public interface IAuracastManager
	{
		event EventHandler<AuracastStream> OnAuracastStreamFound;
		event EventHandler<AuracastScanStatusEventArgs> OnScanStatusChanged;
		event EventHandler<AuracastStreamStatusEventArgs> OnStreamStatusChanged;

		/// <summary>The broadcast the instruments are joined to; null when none.</summary>
		AuracastStream ActiveStream { get; }

		/// <summary>False when the hearing instruments cannot receive Auracast.</summary>
		Task<bool> Initialize(AuracastManagerConfiguration configuration);

		Task StartScanning();

		/// <summary>False when no scan was running.</summary>
		Task<bool> StopScanning();

		Task StartStreaming(AuracastStream stream);

		Task StopStreaming();

		Task<AuracastStream> GetActiveStreaming();
	}
}
