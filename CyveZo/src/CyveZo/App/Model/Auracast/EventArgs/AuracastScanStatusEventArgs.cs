/*
 * Event data carrying one scanning status code, fixed at construction.
 */
using CyveZo.App.Model.Auracast.Enums;

namespace CyveZo.App.Model.Auracast.EventArgs
{
	public class AuracastScanStatusEventArgs : System.EventArgs
	{
		public AuracastScanStatusEventArgs(ScanningStatusCodes code)
		{
			Code = code;
		}

		public ScanningStatusCodes Code { get; }
	}
}
