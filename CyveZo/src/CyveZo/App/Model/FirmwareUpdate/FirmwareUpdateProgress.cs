namespace CyveZo.App.Model.FirmwareUpdate
{
	/// <summary>
	/// How far a firmware update has come: its phase, the completed fraction (0 to 1) and the
	/// estimated seconds left.
	/// </summary>
	public class FirmwareUpdateProgress
	{
		public FirmwareUpdateProgress(FirmwareUpdateManagerFirmwareUpdatePhase phase, double percentageCompleted, int estimatedTimeToComplete)
		{
			Phase = phase;
			PercentageCompleted = percentageCompleted;
			EstimatedTimeToComplete = estimatedTimeToComplete;
		}

		public FirmwareUpdateManagerFirmwareUpdatePhase Phase { get; }

		public double PercentageCompleted { get; }

		public int EstimatedTimeToComplete { get; }
	}
}
