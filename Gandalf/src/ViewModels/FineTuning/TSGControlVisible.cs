using System;

namespace Gandalf.ViewModels.FineTuning
{
    /// <summary>
    /// Which controls of the tinnitus sound generator (TSG) are shown. The lower-case and
    /// view-side names are the same flags as the view model's names.
    /// </summary>
    [Flags]
    public enum TSGControlVisible
    {
        None = 0,
        AmplitudeModulation = 1 << 0,
        NatucyveZos = 1 << 1,
        VolumeControl = 1 << 2,
        LowFrequence = 1 << 3,
        HighFrequence = 1 << 4,
        Noise = 1 << 5,
        seamless = 1 << 6,
        Amplitude = AmplitudeModulation,
        amplitude = AmplitudeModulation,
        NatucyveZosInfo = NatucyveZos,
        natural = NatucyveZos,
        volume = VolumeControl,
        LowFrequencySlider = LowFrequence,
        HighFrequencySlider = HighFrequence,
    }
}
