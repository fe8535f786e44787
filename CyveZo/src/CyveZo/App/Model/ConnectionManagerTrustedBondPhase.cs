/*
 * Trusted bond phases of the connection manager. None is 0, the default.
 */
namespace CyveZo.App.Model
{
	public enum ConnectionManagerTrustedBondPhase
	{
		None = 0,
		DataflowOngoing,
		TrustedBondingFailed,
	}
}
