namespace CyveZo.App.Model
{
	public enum ConnectionManagerTrustedBondPhase
	{
		Idle = 0,
		DataflowOngoing,
		TrustedBondingFailed,
	}
}
