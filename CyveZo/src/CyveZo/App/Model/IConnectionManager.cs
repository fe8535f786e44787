/*
 * Declares the contract for finding, bonding and holding connections to a hearing system's
 * instruments. Each state property has a matching change event. The rest is discovery control,
 * suspend and resume of discovery or of the whole manager, and asynchronous disable, resume,
 * disconnect and reset operations.
 */
using System;
using System.Threading.Tasks;
using CyveZo.App.HI;

namespace CyveZo.App.Model
{
	/// <summary>
	/// Finds, pairs and keeps the connections to the hearing instruments of the hearing system.
	/// </summary>
	public interface IConnectionManager
	{
		ConnectionManagerDiscoverState DiscoverState { get; }
		ConnectionManagerDiscoverIdleStatus DiscoverIdleStatus { get; }
		ConnectionManagerTrustedBondPhase TrustedBondPhase { get; }
		HearingSystemDescriptor HearingSystemDescriptor { get; }

		/// <summary>
		/// Handlers receive the discovery state and its idle status together as two arguments of
		/// one call.
		/// </summary>
		event Action<ConnectionManagerDiscoverState, ConnectionManagerDiscoverIdleStatus> DiscoverStateChanged;
		event Action<double> DiscoverProgressChanged;
		event Action<ConnectionManagerTrustedBondPhase> TrustedBondPhaseChanged;
		event Action TrustedBondRequired;

		void TriggerDiscoveryAttempt(bool automatic, string leftUuid, string rightUuid);
		void CancelDiscoveryAttempt();
		void SuspendDiscovery();
		void ResumeDiscovery();
		void SuspendConnectionManager();
		void ResumeConnectionManager(bool triggerDiscovery);
		/// <summary>
		/// These return tasks so callers can await their end, while the suspend and resume methods
		/// above are synchronous.
		/// </summary>
		Task DisableConnections();
		Task ResumeConnections();
		Task DisconnectAsync();
		void ForgetSystem(bool removeBonds);
		Task Reset();
		bool AnyHearingInstrumentsPairedAtOSLevel();
		HIPlatformBinding GetHIPlatformBindingForHI(IHearingInstrument hearingInstrument);
	}
}
