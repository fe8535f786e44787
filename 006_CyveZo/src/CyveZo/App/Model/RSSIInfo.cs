namespace CyveZo.App.Model
{
	public class RSSIInfo
	{
		public int RSSI { get; set; }
	}
}
