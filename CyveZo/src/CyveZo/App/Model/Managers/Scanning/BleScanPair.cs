namespace CyveZo.App.Model.Managers.Scanning
{
	/// <summary>
	/// The instruments of one hearing system found by a scan: both sides, or one side alone.
	/// </summary>
	public class BleScanPair
	{
		public BleScanHiItem LeftHearingInstrument { get; set; }

		public BleScanHiItem RightHearingInstrument { get; set; }

		public HearingSystemConfiguration Configuration =>
			LeftHearingInstrument != null && RightHearingInstrument != null ? HearingSystemConfiguration.Binaural
			: LeftHearingInstrument != null ? HearingSystemConfiguration.Left
			: RightHearingInstrument != null ? HearingSystemConfiguration.Right
			: HearingSystemConfiguration.None;

		public string DeviceName => (LeftHearingInstrument?.IsMissing == false ? LeftHearingInstrument.Name : null)
			?? (RightHearingInstrument?.IsMissing == false ? RightHearingInstrument.Name : null);
	}
}
