using System;

namespace CyveZo.App.Model
{
	/// <summary>
	/// Which controls of the tinnitus sound generator (TSG) are shown.
	/// </summary>
	[Flags]
	public enum TSGControlVisible
	{
		None = 0,
		AmplitudeModulation = 1 << 0,
		NatucyveZos = 1 << 1,
		NatucyveZosInfo = 1 << 2,
		VolumeControl = 1 << 3,
		LowFrequence = 1 << 4,
		HighFrequence = 1 << 5,
		Noise = 1 << 6,
		seamless = 1 << 7,
		Amplitude = AmplitudeModulation,
		amplitude = AmplitudeModulation,
		natural = NatucyveZos,
		volume = VolumeControl,
		LowFrequencySlider = LowFrequence,
		HighFrequencySlider = HighFrequence,
	}
}
