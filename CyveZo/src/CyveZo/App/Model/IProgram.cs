using System;
using System.ComponentModel;

namespace CyveZo.App.Model
{
	/// <summary>
	/// A program slot of a hearing instrument, with its name, category, environment, adjustable
	/// features and the volumes last used in it.
	/// </summary>
	public interface IProgram : IAdvancedFeatures, INotifyPropertyChanged
	{
		ProgramIndex Index { get; }
		string Name { get; set; }
		uint UnifiedEnvironmentId { get; }
		int EnvironmentId { get; }
		ProgramCategory Category { get; }
		ProgramInputMode InputMode { get; }
		ProgramAccessoryType AccessoryType { get; }
		bool IsAvailable { get; }
		bool IsFitted { get; }
		bool IsAutoProgram { get; }
		bool IsManualProgram { get; }
		bool IsStreamingProgram { get; }
		bool HasDevice { get; }
		AudioDeviceType DeviceType { get; }

		/// <summary>A manual program that listens to a direct audio input.</summary>
		bool IsAutoDAIManualProgram { get; }
		Volume LastKnownDeviceVolume { get; set; }
		Volume LastKnownMicrophoneVolume { get; set; }

		/// <summary>Raised when a current feature value changes.</summary>
		event Action CurrentFeatureValuesChanged;

		/// <summary>Raised when the fitted feature values change.</summary>
		event Action DefaultFeatureValuesChanged;

		void SetCategory(ProgramCategory category);

	}
}
