namespace CyveZo.App.Model
{
	public class RSSIInfo
	{
		public int RSSI { get; set; }

		/// <summary>The signal strength in dBm.</summary>
		public int CurrentValuedB => RSSI;

		/// <summary>
		/// The strength on a 0 to 100 scale: -100 dBm or weaker is 0, -40 dBm or stronger is 100.
		/// </summary>
		public double CurrentValuePercent => System.Math.Clamp((RSSI + 100) * 100.0 / 60.0, 0, 100);
	}
}
