/*
 * Event data for a switch of hearing system. The constructor stores the previous and the new
 * system, and both are exposed read-only.
 */
using System;

namespace CyveZo.App.Model
{
	public class HearingSystemChangedEventArgs : EventArgs
	{
		public HearingSystemChangedEventArgs(IHearingSystem oldHearingSystem, IHearingSystem newHearingSystem)
		{
			OldSystem = oldHearingSystem;
			NewSystem = newHearingSystem;
		}

		public IHearingSystem OldSystem { get; }

		public IHearingSystem NewSystem { get; }
	}
}
