using System;

namespace CyveZo.App.Model
{
	public class HearingSystemChangedEventArgs : EventArgs
	{
		public HearingSystemChangedEventArgs(IHearingSystem oldHearingSystem, IHearingSystem newHearingSystem)
		{
			OldHearingSystem = oldHearingSystem;
			NewHearingSystem = newHearingSystem;
		}

		public IHearingSystem OldHearingSystem { get; }

		public IHearingSystem NewHearingSystem { get; }
	}
}
