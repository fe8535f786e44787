/*
 * Converts between the Favorite model and its FavoriteDb record. ModelToDb flattens volumes and
 * gain into plain fields and stamps the caller's demo mode. DbToModel rebuilds Volume and GainInfo
 * objects and derives LocationEnabled from the stored position. Both return null for null input.
 */
using CyveZo.App.Model;

namespace Gandalf.Favorites;

public static class FavoriteExtensions
{
    /// <summary>
    /// IsDemo comes from demoMode, not favorite.IsDemo, so saving under the other mode changes the
    /// record's mode. Address1, Address2, MapState, IsSelecting and LocationEnabled are not copied,
    /// so they do not survive a round trip through storage.
    /// </summary>
    public static FavoriteDb ModelToDb(this Favorite favorite, bool demoMode)
    {
        if (favorite == null)
        {
            return null;
        }

        // Each side's microphone Volume maps to the Hearing fields and the device Volume to the
        // Device fields, each as a level plus a muted flag.
        return new FavoriteDb
        {
            Id = favorite.Id,
            FriendlyName = favorite.FriendlyName,
            Created = favorite.Created,
            ProgramIndex = favorite.ProgramIndex,
            ProgramEnvironmentId = favorite.ProgramEnvironmentId,
            IsSelected = favorite.IsSelected,
            IsDemo = demoMode,
            MutedDeviceLeft = favorite.DeviceVolumeLeft.Muted,
            MutedDeviceRight = favorite.DeviceVolumeRight.Muted,
            MutedHearingLeft = favorite.MicrophoneVolumeLeft.Muted,
            MutedHearingRight = favorite.MicrophoneVolumeRight.Muted,
            VolumeDeviceLeft = favorite.DeviceVolumeLeft.CurrentVolume,
            VolumeDeviceRight = favorite.DeviceVolumeRight.CurrentVolume,
            VolumeHearingLeft = favorite.MicrophoneVolumeLeft.CurrentVolume,
            VolumeHearingRight = favorite.MicrophoneVolumeRight.CurrentVolume,
            LeftBass = favorite.GainInfoLeft.Bass,
            RightBass = favorite.GainInfoRight.Bass,
            LeftTreble = favorite.GainInfoLeft.Treble,
            RightTreble = favorite.GainInfoRight.Treble,
            LeftMiddle = favorite.GainInfoLeft.Middle,
            RightMiddle = favorite.GainInfoRight.Middle,
            LowpassCutoffFrequency = favorite.LowpassCutoffFrequency,
            HighpassCutoffFrequency = favorite.HighpassCutoffFrequency,
            AmplitudeModulation = favorite.AmplitudeModulation,
            NatucyveZosUnified = favorite.NatucyveZosUnified,
            NoiseValue = favorite.NoiseValue,
            BeamwidthValue = favorite.BeamwidthValue,
            BandsplitValue = favorite.BandsplitValue,
            WindValue = favorite.WindValue,
            SpeechValue = favorite.SpeechValue,
            ActiveSmartButtonKey = favorite.ActiveSmartButtonKey,
            Latitude = favorite.Latitude,
            Longitude = favorite.Longitude
        };
    }

    /// <summary>
    /// The single hearingInstrument's Info seeds the defaults for both sides. It is dereferenced
    /// whenever favoriteDb is not null, so the caller must then pass a non-null instrument.
    /// </summary>
    public static Favorite DbToModel(this FavoriteDb favoriteDb, IHearingInstrument hearingInstrument)
    {
        if (favoriteDb == null)
        {
            return null;
        }

        // Only Bass, Middle and Treble are stored, so every other GainInfo member keeps the
        // default for that instrument.
        GainInfo gainInfoLeft = GainInfo.Default(hearingInstrument.Info);
        gainInfoLeft.Bass = favoriteDb.LeftBass;
        gainInfoLeft.Middle = favoriteDb.LeftMiddle;
        gainInfoLeft.Treble = favoriteDb.LeftTreble;

        GainInfo gainInfoRight = GainInfo.Default(hearingInstrument.Info);
        gainInfoRight.Bass = favoriteDb.RightBass;
        gainInfoRight.Middle = favoriteDb.RightMiddle;
        gainInfoRight.Treble = favoriteDb.RightTreble;

        // Volume is rebuilt from the stored level and muted flag. The record's ImpulsNoiseValue
        // has no model field and is dropped.
        Favorite favorite = new Favorite
        {
            Id = favoriteDb.Id,
            FriendlyName = favoriteDb.FriendlyName,
            Created = favoriteDb.Created,
            ProgramIndex = favoriteDb.ProgramIndex,
            ProgramEnvironmentId = favoriteDb.ProgramEnvironmentId,
            IsSelected = favoriteDb.IsSelected,
            DeviceVolumeLeft = new Volume(favoriteDb.VolumeDeviceLeft, favoriteDb.MutedDeviceLeft),
            DeviceVolumeRight = new Volume(favoriteDb.VolumeDeviceRight, favoriteDb.MutedDeviceRight),
            MicrophoneVolumeLeft = new Volume(favoriteDb.VolumeHearingLeft, favoriteDb.MutedHearingLeft),
            MicrophoneVolumeRight = new Volume(favoriteDb.VolumeHearingRight, favoriteDb.MutedHearingRight),
            GainInfoLeft = gainInfoLeft,
            GainInfoRight = gainInfoRight,
            NoiseValue = favoriteDb.NoiseValue,
            BandsplitValue = favoriteDb.BandsplitValue,
            BeamwidthValue = favoriteDb.BeamwidthValue,
            WindValue = favoriteDb.WindValue,
            SpeechValue = favoriteDb.SpeechValue,
            LowpassCutoffFrequency = favoriteDb.LowpassCutoffFrequency,
            HighpassCutoffFrequency = favoriteDb.HighpassCutoffFrequency,
            AmplitudeModulation = favoriteDb.AmplitudeModulation,
            NatucyveZosUnified = favoriteDb.NatucyveZosUnified,
            ActiveSmartButtonKey = favoriteDb.ActiveSmartButtonKey,
            Latitude = favoriteDb.Latitude,
            Longitude = favoriteDb.Longitude,
            IsDemo = favoriteDb.IsDemo
        };
        // Location is enabled exactly when the stored position is not 0,0. A record saved at 0,0
        // comes back with location off.
        favorite.LocationEnabled = favorite.HasPosition;
        return favorite;
    }
}
