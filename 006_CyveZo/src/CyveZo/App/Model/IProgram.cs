using System.ComponentModel;

namespace CyveZo.App.Model
{
	/// <summary>
	/// A program slot of a hearing instrument, with its name, category, environment and the
	/// volumes last used in it.
	/// </summary>
	public interface IProgram : INotifyPropertyChanged
	{
		ProgramIndex Index { get; }
		string Name { get; set; }
		int UnifiedEnvironmentId { get; }
		ProgramCategory Category { get; }
		ProgramInputMode InputMode { get; }
		bool IsAvailable { get; }
		bool IsAutoProgram { get; }
		bool IsManualProgram { get; }
		bool IsStreamingProgram { get; }
		bool TSGEnabled { get; }
		Volume LastKnownDeviceVolume { get; set; }
		Volume LastKnownMicrophoneVolume { get; set; }
		void SetCategory(ProgramCategory category);
	}
}
