/*
 * Event data carrying the RSSIInfo of a signal strength update.
 */
using System;

namespace CyveZo.App.Model
{
	public class RssiUpdatedEventArgs : EventArgs
	{
		public RssiUpdatedEventArgs(RSSIInfo rssiInfo)
		{
			RSSIInfo = rssiInfo;
		}

		public RSSIInfo RSSIInfo { get; }
	}
}
