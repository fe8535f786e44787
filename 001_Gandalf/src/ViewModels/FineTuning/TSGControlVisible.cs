using System;

namespace Gandalf.ViewModels.FineTuning
{
    /// <summary>
    /// The tinnitus sound generator controls that are shown.
    /// </summary>
    [Flags]
    public enum TSGControlVisible
    {
        None = 0,
        Noise = 1 << 0,
        LowFrequence = 1 << 1,
        HighFrequence = 1 << 2,
        LowFrequencySlider = 1 << 3,
        HighFrequencySlider = 1 << 4,
        Amplitude = 1 << 5,
        AmplitudeModulation = 1 << 6,
        NatucyveZos = 1 << 7,
        NatucyveZosInfo = 1 << 8,
        VolumeControl = 1 << 9,
        amplitude = 1 << 10,
        natural = 1 << 11,
        seamless = 1 << 12,
        volume = 1 << 13,
    }
}
