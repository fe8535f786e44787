/*
 * Applies a favorite to the current hearing system and keeps the stored selection in step.
 * ApplyFavorite first checks CanApplyFavorite. It then marks the favorite selected in storage and
 * deselects others of the same demo mode. It switches program only when needed, pushes volumes,
 * gain and feature values to every connected instrument, and raises FavoriteApplied. The
 * _isApplyingFavorite flag links these steps: SetSelectedFavorite clears it, so a deselect or
 * another apply running during the program switch makes the pending apply stop and unmark its
 * favorite.
 */
using System;
using System.Linq;
using CyveZo.App.Common.Extensions;
using CyveZo.App.Model;

namespace Gandalf.Favorites;

public class FavoriteExecuter : IFavoriteExecuter
{
    private readonly IHearingModel _hearingModel;
    private readonly IFavoritesDataAccess _favoritesDataAccess;
    /// <summary>
    /// True only between the program switch and the end of ApplyVolumeSettings in ApplyFavorite.
    /// Any SetSelectedFavorite call clears it.
    /// </summary>
    private bool _isApplyingFavorite;

    public FavoriteExecuter(IHearingModel hearingModel,
                            IFavoritesDataAccess favoritesDataAccess)
    {
        _hearingModel = hearingModel ?? throw new ArgumentNullException(nameof(hearingModel));
        _favoritesDataAccess = favoritesDataAccess ?? throw new ArgumentNullException(nameof(favoritesDataAccess));
    }

    public event EventHandler<FavoriteAppliedEventArgs> FavoriteApplied;

    public bool CanApplyFavorite(Favorite favorite)
    {
        // All on an empty sequence is true, so with no connected instrument the charging check
        // already returns false. Both checks require every connected instrument to match, so one
        // instrument charging and one not still passes.
        var connectedHIs = _hearingModel.CurrentHearingSystem.GetConnectedHearingInstruments();
        if (connectedHIs.All(hi => hi.BatteryChargingState == HIBatteryChargingState.Charging))
        {
            // If charging, do not permit program change
            return false;
        }

        // If already on auto, do not permit updating to auto and reset all other settings
        if (connectedHIs.All(hi => hi.SelectedProgram.IsAutoProgram))
        {
            return false;
        }

        return true;
    }

    public void ApplyFavorite(Favorite favorite, FavoriteOrigin origin)
    {
        if (!CanApplyFavorite(favorite))
        {
            return;
        }

        try
        {
            IHearingSystem hearingSystem = _hearingModel.CurrentHearingSystem;

            favorite.IsSelecting = true;
            IHearingInstrument leftHI = hearingSystem.Left;
            IHearingInstrument rightHI = hearingSystem.Right;
            // && binds tighter than ||, which gives three cases: both instruments connected and
            // both on the favorite's program, only left connected and on it, or only right
            // connected and on it. Example: left connected on program 2, right below Connected,
            // favorite program 2 gives true, and the switch is skipped.
            var programIndexAlreadyActive = leftHI.State == HearingInstrumentState.Connected &&
                                            rightHI.State == HearingInstrumentState.Connected &&
                                            leftHI.SelectedProgramIndex == rightHI.SelectedProgramIndex &&
                                            rightHI.SelectedProgramIndex == (ProgramIndex)favorite.ProgramIndex ||
                                            leftHI.State == HearingInstrumentState.Connected &&
                                            rightHI.State < HearingInstrumentState.Connected &&
                                            leftHI.SelectedProgramIndex == (ProgramIndex)favorite.ProgramIndex ||
                                            leftHI.State < HearingInstrumentState.Connected &&
                                            rightHI.State == HearingInstrumentState.Connected &&
                                            rightHI.SelectedProgramIndex == (ProgramIndex)favorite.ProgramIndex;

            SetSelectedFavorite(favorite);
            // Must follow SetSelectedFavorite, because that call clears the flag.
            _isApplyingFavorite = true;
            if (!programIndexAlreadyActive)
            {
                hearingSystem.SelectedProgramIndex((ProgramIndex)favorite.ProgramIndex);
            }

            // After setting the program, check if it is still the active program, which would mean
            // that the setting did not fail, and thereby continue setting parameters for the favorite.
            if (_isApplyingFavorite)
            {
                ApplyVolumeSettings(hearingSystem, favorite);
                _isApplyingFavorite = false;
                FavoriteApplied
                    .Raise(
                        this,
                        new FavoriteAppliedEventArgs
                        {
                            Favorite = favorite,
                            Origin = origin
                        });
            }
            else
            {
                // Reached when the flag was cleared during the switch. The favorite is unmarked in
                // memory and, if it is stored as selected, in storage too.
                ToggleSelectFavorite(favorite, toggleSelect: false);
            }
        }
        finally
        {
            // IsSelecting is reset even if a step above throws.
            favorite.IsSelecting = false;
        }
    }

    public void DeselectFavorites()
    {
        SetSelectedFavorite(favorite: null);
    }

    public void ToggleSelectFavorite(Favorite favorite, bool toggleSelect)
    {
        // The in-memory flag is always updated. Storage is only written when a stored record
        // exists and its IsSelected differs. The save rewrites the whole record from the model
        // with the current demo mode, not just the flag.
        favorite.IsSelected = toggleSelect;
        FavoriteDb favoriteDb = _favoritesDataAccess.GetFavorite(favorite.Id);
        if (favoriteDb is null || favoriteDb.IsSelected == toggleSelect)
        {
            return;
        }

        _favoritesDataAccess.SaveFavorite(favorite.ModelToDb(_hearingModel.DemoMode));
    }

    /// <summary>
    /// Sets all other favorites to be not selected and marks <paramref name="favorite"/> as selected.
    /// </summary>
    private void SetSelectedFavorite(Favorite favorite)
    {
        _isApplyingFavorite = false;
        // Deselect all other favorites
        var currentSelected = _favoritesDataAccess.GetFavorites().Where(x => x.IsSelected && x.Id != favorite?.Id && x.IsDemo == _hearingModel.DemoMode);
        foreach (var otherFavorite in currentSelected)
        {
            otherFavorite.IsSelected = false;
            _favoritesDataAccess.SaveFavorite(otherFavorite);
        }

        if (favorite is null)
        {
            return;
        }

        ToggleSelectFavorite(favorite, toggleSelect: true);
    }

    private void ApplyVolumeSettings(IHearingSystem hearingSystem, Favorite favorite)
    {
        foreach (IHearingInstrument hearingInstrument in hearingSystem.GetConnectedHearingInstruments())
        {
            var settingsChanged = false;
            // GIVEN: a selected program with volume,
            // AND: the new favorite volume does not match the volume of the program
            // WHEN: applying the favorite
            // THEN: the volume of the program is changed to the volume of the favorite
            var hearingInstrumentIsLeft = hearingInstrument.Side == HearingInstrumentSide.Left;
            // Any side other than Left takes the right-hand values.
            Volume microphoneVolume = hearingInstrumentIsLeft
                                          ? favorite.MicrophoneVolumeLeft
                                          : favorite.MicrophoneVolumeRight;
            if (hearingInstrument.MicrophoneVolume != microphoneVolume)
            {
                hearingInstrument.MicrophoneVolume = microphoneVolume;
                settingsChanged = true;
            }

            Volume deviceVolume = hearingInstrumentIsLeft
                                      ? favorite.DeviceVolumeLeft
                                      : favorite.DeviceVolumeRight;
            // Device volume is only touched on instruments that report a device.
            if (hearingInstrument.HasDevice && hearingInstrument.DeviceVolume != deviceVolume)
            {
                hearingInstrument.DeviceVolume = deviceVolume;
                settingsChanged = true;
            }

            GainInfo gainInfo = hearingInstrumentIsLeft ? favorite.GainInfoLeft : favorite.GainInfoRight;
            // Gain is set unconditionally and does not count toward settingsChanged.
            hearingInstrument.SetGainInfo(gainInfo);
            IProgram selectedProgram = hearingInstrument.SelectedProgram;

            // Feature values go to each instrument's currently selected program. Any value the
            // program does not offer is skipped on its own, so a partial match still applies the
            // rest.
            SetFeatureValueIfValid(selectedProgram, "Pnr.Mode", favorite.NoiseValue);
            SetFeatureValueIfValid(selectedProgram, "Directionality.BeamwidthLevel", favorite.BeamwidthValue);
            SetFeatureValueIfValid(selectedProgram, "Directionality.BandsplitLevel", favorite.BandsplitValue);
            SetFeatureValueIfValid(selectedProgram, "WindNoiseReduction", favorite.WindValue);
            SetFeatureValueIfValid(selectedProgram, "Tsg.LowpassCutoffFrequency", favorite.LowpassCutoffFrequency);
            SetFeatureValueIfValid(selectedProgram, "Tsg.HighpassCutoffFrequency", favorite.HighpassCutoffFrequency);
            SetFeatureValueIfValid(selectedProgram, "Tsg.AmplitudeModulationAttenuation", favorite.AmplitudeModulation);
            SetFeatureValueIfValid(selectedProgram, "Tsg.NaturalSound.Unified", favorite.NatucyveZosUnified);

            // Gain and feature changes do not count here, so an apply that only changes those
            // still sets AllreadySet.
            if (!settingsChanged)
            {
                hearingInstrument.Melody = HearingInstrumentMelody.AllreadySet;
            }
        }
    }

    private void SetFeatureValueIfValid(
        IAdvancedFeatures selectedProgram,
        string featureName,
        string favoriteFeatureValue)
    {
        FeatureDescriptor desc = selectedProgram.GetFeatureDescriptorForFeatureWithName(featureName);
        // Skips when the program has no such feature, or when the value is not one of the
        // descriptor's named values (index below zero). The current value then stays in place.
        if (desc == null || desc.GetIndexOfFeatureValueWithName(favoriteFeatureValue) < 0)
        {
            return;
        }

        selectedProgram.SetCurrentFeatureValueForFeatureWithName(featureName, favoriteFeatureValue);
    }
}
