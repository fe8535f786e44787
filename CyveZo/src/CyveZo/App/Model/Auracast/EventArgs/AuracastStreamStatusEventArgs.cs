/*
 * Event data pairing a stream status code with the stream it concerns; both are fixed at
 * construction and neither is checked for null.
 */
using CyveZo.App.Model.Auracast.DataModels;
using CyveZo.App.Model.Auracast.Enums;

namespace CyveZo.App.Model.Auracast.EventArgs
{
	public class AuracastStreamStatusEventArgs : System.EventArgs
	{
		public AuracastStreamStatusEventArgs(StreamStatusCodes code, AuracastStream stream)
		{
			Code = code;
			Stream = stream;
		}

		public StreamStatusCodes Code { get; }

		public AuracastStream Stream { get; }
	}
}
