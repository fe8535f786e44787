/*
 * Flat storage record for a favorite, read and written through IFavoritesDataAccess. Each Volume
 * of the model is split into a byte level and a muted flag: the Device fields hold the device
 * volume and the Hearing fields hold the microphone volume. Each side's GainInfo becomes Bass,
 * Middle and Treble integers. There is no LocationEnabled; DbToModel derives it from Latitude and
 * Longitude.
 */
using System;

namespace Gandalf.Favorites;

public class FavoriteDb
{
    public int Id { get; set; }
    public string FriendlyName { get; set; }
    public uint ProgramIndex { get; set; }
    public uint ProgramEnvironmentId { get; set; }
    public DateTime Created { get; set; }
    public bool IsSelected { get; set; }
    public bool MutedDeviceLeft { get; set; }
    public bool MutedDeviceRight { get; set; }
    public bool MutedHearingLeft { get; set; }
    public bool MutedHearingRight { get; set; }
    public byte VolumeDeviceLeft { get; set; }
    public byte VolumeDeviceRight { get; set; }
    public byte VolumeHearingLeft { get; set; }
    public byte VolumeHearingRight { get; set; }
    public int LeftBass { get; set; }
    public int LeftMiddle { get; set; }
    public int LeftTreble { get; set; }
    public int RightBass { get; set; }
    public int RightMiddle { get; set; }
    public int RightTreble { get; set; }
    public string ActiveSmartButtonKey { get; set; }
    /// <summary>
    /// Set from the demo mode at save time, not from the model's own flag. SetSelectedFavorite only
    /// deselects records whose IsDemo matches the current mode.
    /// </summary>
    public bool IsDemo { get; set; }
    public string NoiseValue { get; set; }
    public string WindValue { get; set; }
    public string BeamwidthValue { get; set; }
    public string BandsplitValue { get; set; }
    public string SpeechValue { get; set; }
    public string ImpulsNoiseValue { get; set; }
    public string LowpassCutoffFrequency { get; set; }
    public string HighpassCutoffFrequency { get; set; }
    public string AmplitudeModulation { get; set; }
    public string NatucyveZosUnified { get; set; }
    public double Latitude { get; set; }
    public double Longitude { get; set; }
}
