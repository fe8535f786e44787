/*
 * Holds one favorite in the form the app works with: program choice, per-side volumes and gain,
 * named feature values for the selected program, selection flags and an optional map position.
 * IsSameAs compares only sound settings. Equals and GetHashCode identify a favorite by Id alone,
 * so two favorites with the same Id are equal even when their settings differ.
 */
using CyveZo.App.Model;
using System;
using Gandalf.Classes;

namespace Gandalf.Favorites;

public class Favorite
{
    public int Id { get; set; }
    public string FriendlyName { get; set; }
    public uint ProgramIndex { get; set; }
    public uint ProgramEnvironmentId { get; set; }
    public bool IsSelected { get; set; }
    public bool IsSelecting { get; set; }
    public string Address1 { get; set; }
    public string Address2 { get; set; }
    public bool LocationEnabled { get; set; }
    public MapState MapState { get; set; }
    public double Latitude { get; set; }

    public double Longitude { get; set; }

    public DateTime Created { get; set; }

    public Volume DeviceVolumeLeft { get; set; }


    public Volume DeviceVolumeRight { get; set; }


    public Volume MicrophoneVolumeLeft { get; set; }


    public Volume MicrophoneVolumeRight { get; set; }

    public string ActiveSmartButtonKey { get; set; }


    public GainInfo GainInfoLeft { get; set; }


    public GainInfo GainInfoRight { get; set; }


    public string NoiseValue { get; set; }


    public string WindValue { get; set; }


    public string SpeechValue { get; set; }


    public string BeamwidthValue { get; set; }


    public string BandsplitValue { get; set; }


    public string LowpassCutoffFrequency { get; set; }


    public string HighpassCutoffFrequency { get; set; }


    public string AmplitudeModulation { get; set; }


    public string NatucyveZosUnified { get; set; }


    public bool IsDemo { get; set; }

    /// <summary>
    /// A position of exactly 0,0 counts as none. Latitude 0 and Longitude 0 give false, while
    /// Latitude 0 and Longitude 12.5 give true. DbToModel uses this to set LocationEnabled.
    /// </summary>
    public bool HasPosition => Math.Abs(Latitude) > Double.Epsilon || Math.Abs(Longitude) > Double.Epsilon;

    /// <summary>
    /// Returns true when the positions differ by more than Epsilon.
    /// </summary>
    public bool PositionDiffersFrom(Favorite other) => Math.Abs(Latitude - other.Latitude) > Double.Epsilon || Math.Abs(Longitude - other.Longitude) > Double.Epsilon;

    /// <summary>
    /// Compares microphone volumes, gain and the feature strings. Device volumes, program, name,
    /// selection and position are left out, so two favorites on different programs can still match.
    /// A null argument throws on the first member access.
    /// </summary>
    public bool IsSameAs(Favorite favorite)
    {
        return MicrophoneVolumeLeft == favorite.MicrophoneVolumeLeft &&
               MicrophoneVolumeRight == favorite.MicrophoneVolumeRight &&
               GainInfoLeft == favorite.GainInfoLeft &&
               GainInfoRight == favorite.GainInfoRight &&
               NoiseValue == favorite.NoiseValue &&
               WindValue == favorite.WindValue &&
               SpeechValue == favorite.SpeechValue &&
               BeamwidthValue == favorite.BeamwidthValue &&
               BandsplitValue == favorite.BandsplitValue &&
               LowpassCutoffFrequency == favorite.LowpassCutoffFrequency &&
               HighpassCutoffFrequency == favorite.HighpassCutoffFrequency &&
               AmplitudeModulation == favorite.AmplitudeModulation &&
               NatucyveZosUnified == favorite.NatucyveZosUnified;
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }

        if (ReferenceEquals(this, obj))
        {
            return true;
        }

        // Because of the exact type check, an instance of a derived type never equals a Favorite,
        // even when it has the same Id.
        if (obj.GetType() != typeof(Favorite))
        {
            return false;
        }

        return Id == ((Favorite)obj).Id;
    }

    /// <summary>
    /// Returns Id itself, which keeps hash codes consistent with Equals. Changing Id while the
    /// object sits in a hashed collection would lose it there.
    /// </summary>
    public override int GetHashCode() => Id;
}
