using System;
using System.ComponentModel;

namespace CyveZo.App.Model
{
	/// <summary>
	/// The hearing model: the hearing system the app shows (live or demo) and the switch between
	/// them.
	/// </summary>
	public interface IHearingModel : INotifyPropertyChanged
	{
		IHearingSystem CurrentHearingSystem { get; }
		IHearingSystem LiveHearingSystem { get; }
		bool DemoMode { get; set; }
		bool RunningInDevice { get; }
		bool RunningOnDroid { get; }
		HearingInstrumentProfile HearingInstrumentProfile { get; }
		void CreateHearingInstrumentProfile();

		/// <summary>Raised with the old and the new current hearing system.</summary>
		event Action<IHearingSystem, IHearingSystem> CurrentHearingSystemChanged;
		event EventHandler<HearingSystemChangedEventArgs> HearingSystemChanged;
	}
}
