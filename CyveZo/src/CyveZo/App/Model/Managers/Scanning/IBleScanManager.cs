using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CyveZo.App.Model.Managers.Scanning.Configuration;

namespace CyveZo.App.Model.Managers.Scanning
{
	/// <summary>
	/// Scans for hearing instruments and groups what it hears into hearing systems.
	/// </summary>
	public interface IBleScanManager
	{
		event EventHandler<ScanningEvent> ScanStatusChanged;

		void Initialize(ScanManagerConfiguration configuration);

		/// <summary>
		/// Scans until a hearing system is found (and the other side had time to be heard) or until
		/// the token is cancelled. Cancelled with nothing found, it throws
		/// <see cref="OperationCanceledException"/>.
		/// </summary>
		Task<IEnumerable<BleScanPair>> SearchForDevices(CancellationToken cancellationToken, bool returnWhenFound);

		void StopScanning();
	}
}
