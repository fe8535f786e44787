using System;
using System.Collections.Generic;

namespace CyveZo.App.Model
{
	/// <summary>
	/// The profile made for the user's hearing instruments once they are set up.
	/// </summary>
	public class HearingInstrumentProfile
	{
		public DateTimeOffset CreatedAt { get; set; }

		public HearingSystemConfiguration Configuration { get; set; }

		public List<string> HIIDs { get; set; } = new List<string>();
	}
}
