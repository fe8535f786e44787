/*
 * Statuses a connection manager discovery can end idle with. None is 0, and the others count up in
 * declaration order.
 */
namespace CyveZo.App.Model
{
	public enum ConnectionManagerDiscoverIdleStatus
	{
		None = 0,
		Success,
		NoPairedHIs,
		BLEStateOff,
		Timeout,
		ProtocolError,
		FittingDone,
		AppPairingSuccess,
		DirectPairingSuccess,
		AutomaticallyReconnectPairingFailure,
		ManuallyInitiatedPairingFailure,
		PairingRequestRejectedAuthenticationBlocked,
		PairingRequestRejectedAuthenticationNotAccepted,
	}
}
