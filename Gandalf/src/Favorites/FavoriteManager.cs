/*
 * Keeps an in-memory, observable list of saved sound-setting favorites in step with the
 * data-access store and the current hearing system. It loads only the stored entries whose demo
 * flag matches the hearing model's demo mode, and converts them with the best-available hearing
 * instrument. Add, update and delete calls write to the store first and then patch the list,
 * unless the store's own FavoriteUpdated event has already done so. Subscriptions to the current
 * hearing system raise CanAddFavoriteEvent when an instrument's state or program changes.
 * Configuration and fitting changes run DeleteInconsistentFavorites, which removes, re-points or
 * keeps each favorite against the paired instruments' programs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using CyveZo.App.Common.Extensions;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;
using Gandalf.Home.SmartAdjust;
using Gandalf.ROS.Common;
using Persistence;
using Resources;

namespace Gandalf.Favorites
{
    public class FavoriteManager : IFavoriteManager
    {
        private readonly IHearingModel _hearingModel;
        private readonly IFavoritesDataAccess _favoritesDataAccess;
        private readonly ISmartAdjustmentManager _smartAdjustmentManager;


        /// <summary>
        /// Read once from configuration in the constructor and never re-read. Favorites.Count is
        /// compared against this limit both in FavoritesFreeSlots and before every add.
        /// </summary>
        private readonly int _maxNumberOfFavorites;
        private readonly int _minNumberOfCharacters;
        private readonly int _maxNumberOfCharacters;
        private static readonly ILogger logger = LogProvider.LogManager.GetLogger<FavoriteManager>();
        /// <summary>
        /// The hearing system whose instrument events are subscribed. Every read of instrument
        /// state goes through it, and OnCurrentHearingSystemChanged replaces it.
        /// </summary>
        private IHearingSystem _hearingSystem;

        /// <summary>
        /// The same collection instance is kept for the manager's lifetime, because LoadFavorites
        /// refills it through Reload instead of assigning a new one. Bindings to it therefore stay
        /// valid.
        /// </summary>
        public ObservableCollection<Favorite> Favorites { get; private set; }

        /// <summary>
        /// Raised whenever the result of CanAddFavorite may have changed: on a hearing-system swap,
        /// on an instrument State change and on a SelectedProgramIndex change.
        /// </summary>
        public event EventHandler CanAddFavoriteEvent;

        /// <summary>
        /// The demo mode that the current Favorites contents were loaded for. Refresh compares it
        /// with the hearing model's mode to decide whether to reload.
        /// </summary>
        private bool _isCurrentlyDemoMode;

        public FavoriteManager(IHearingModel hearingModel, IFavoritesDataAccess favoritesDataAccess, ISmartAdjustmentManager smartManager)
        {
            _hearingModel = hearingModel;
            _favoritesDataAccess = favoritesDataAccess;
            _smartAdjustmentManager = smartManager;

            // Subscribing here means later hearing-system swaps move the instrument subscriptions
            // and trigger Refresh.
            _hearingModel.CurrentHearingSystemChanged += OnCurrentHearingSystemChanged;
            _isCurrentlyDemoMode = _hearingModel.DemoMode;

            // Must run before LoadFavorites, because GetFavorites reads _hearingSystem to pick the
            // instrument used for conversion.
            AttachToHearingSystem(_hearingModel.CurrentHearingSystem);

            Favorites = new ObservableCollection<Favorite>();
            LoadFavorites();

            // Only stores that implement the events interface push changes. For other stores, the
            // add and delete methods patch Favorites themselves.
            if (_favoritesDataAccess is IFavoritesDataAccessEvents dataAccessEvents)
                dataAccessEvents.FavoriteUpdated += FavoritesDataAccessEvents_FavoriteUpdated;

            // int.Parse throws if a configured value is not an integer, so construction fails on
            // bad configuration.
            _maxNumberOfFavorites = int.Parse(CommonConfig.MaxNumberOfFavorites);
            _minNumberOfCharacters = int.Parse(CommonConfig.FavoriteNameMinLength);
            _maxNumberOfCharacters = int.Parse(CommonConfig.FavoriteNameMaxLength);
        }

        /// <summary>
        /// Reads from the store again and applies the current demo-mode filter, so any unsaved
        /// edits to list items are lost.
        /// </summary>
        public void LoadFavorites()
        {
            Favorites.Reload(GetFavorites());
        }

        /// <summary>
        /// Mirrors a store-side change into Favorites. Deletes and updates apply only when the id
        /// is already present, and inserts apply only when it is absent, so an echo of this
        /// manager's own write is not applied twice.
        /// </summary>
        private void FavoritesDataAccessEvents_FavoriteUpdated(object sender, FavoriteUpdatedEventArgs e)
        {
            // Despite its name, this holds the matching Favorite object, or null when no entry has
            // that id.
            var currentIndex = Favorites.FirstOrDefault(f => f.Id == e.Favorite.Id);

            // The conversion happens before the switch, so it also runs for deletions, where the
            // result is unused.
            var selectedHi = _hearingSystem.GetHearingInstrumentWithBestAvailableState();

            var newFavorite = e.Favorite.DbToModel(selectedHi);

            switch (e.Action)
            {
                case FavoriteUpdatedAction.Deleted:
                    if (currentIndex != null)
                        Favorites.Remove(currentIndex);
                    break;
                case FavoriteUpdatedAction.Inserted:
                    if (currentIndex == null)
                    {
                        // Inserts at a position that keeps the list sorted by Id. With ids [2, 5,
                        // 9] and a new id 7, the last smaller id is 5 at index 1, so 7 goes in at
                        // index 2. With a new id 1 nothing is smaller, IndexOf(null) gives -1, and
                        // the insert goes to index 0.
                        var lastIndex = Favorites.LastOrDefault(f => f.Id < newFavorite.Id);
                        var insertIndex = Favorites.IndexOf(lastIndex) + 1;
                        Favorites.Insert(insertIndex, newFavorite);
                    }
                    break;
                // Assigning through the indexer replaces the item in place, so observers see a
                // replace rather than a remove and an add.
                case FavoriteUpdatedAction.Updated:
                    if (currentIndex != null)
                    {
                        var index = Favorites.IndexOf(currentIndex);
                        Favorites[index] = newFavorite;
                    }
                    break;
            }
        }

        /// <summary>
        /// The list is reloaded only when demo mode has flipped since the last load. The event is
        /// raised in either case, because a new hearing system can change the CanAddFavorite
        /// result.
        /// </summary>
        private void Refresh()
        {
            if (_isCurrentlyDemoMode != _hearingModel.DemoMode)
            {
                LoadFavorites();

                _isCurrentlyDemoMode = _hearingModel.DemoMode;
            }

            CanAddFavoriteEvent.Raise(this, EventArgs.Empty);
        }

        public Favorite GetFavorite(int id)
        {
            return Favorites.FirstOrDefault(favorite => favorite.Id == id);
        }

        /// <summary>
        /// Builds a new, Id-ordered collection. LoadFavorites copies it into Favorites, so the one
        /// returned here is never exposed.
        /// </summary>
        private ObservableCollection<Favorite> GetFavorites()
        {
            var selectedHi = _hearingSystem.GetHearingInstrumentWithBestAvailableState();

            return new ObservableCollection<Favorite>(
                (_hearingModel.DemoMode ? GetDemoFavorites() : GetLiveFavorites())
                    .Select(f => f.DbToModel(selectedHi))
                    .OrderBy(x => x.Id));
        }

        /// <summary>
        /// Filters on each stored entry's IsDemo flag. Demo and live favorites share one store but
        /// never appear together in Favorites.
        /// </summary>
        private IEnumerable<FavoriteDb> GetDemoFavorites()
        {
            return _favoritesDataAccess.GetFavorites().Where(favoriteDb => favoriteDb.IsDemo);
        }

        private IEnumerable<FavoriteDb> GetLiveFavorites()
        {
            return _favoritesDataAccess.GetFavorites().Where(favoriteDb => !favoriteDb.IsDemo);
        }

        /// <summary>
        /// Saves a new favorite as the selected one. The checks run in order (count limit, minimum
        /// name length, then CanAddFavorite), and the first one that fails throws. Every previously
        /// selected favorite is then unselected and saved before the new one is saved, so at most
        /// one entry stays selected.
        /// </summary>
        public Favorite AddFavorite(Favorite favorite)
        {
            // Equality rather than a less-than test: a full list is rejected here before
            // CanAddFavorite would report MaximumNumberExceeded.
            if (Favorites.Count == _maxNumberOfFavorites)
                throw new MaxNumberOfFavoritesException("Cannot add more favorites to the database. The max number of favorites have been reached!");
            if (!HasFriendlyNameMinLength(favorite.FriendlyName))
                throw new ArgumentException("Cannot create favorite, favorite's FriendlyName must be min {MinNumberOfCharacters} characters long.");
            if (CanAddFavorite() != AddFavoriteEnumStatus.IsPossible)
                throw new ArgumentException("Cannot create favorite, FavoriteManager.CanAddFavorite method returned false.");

            // Runs before saving, so the stored gains carry the selected instrument's defaults
            // plus only the favorite's bass, middle and treble.
            UpdateGainInfo(favorite);

            favorite.Created = DateTime.Now;

            // The new favorite becomes the selected one, so we have to make sure that we unselect the others.
            foreach (var existingSelectedFavorite in Favorites.Where(f => f.IsSelected).ToList())
            {
                existingSelectedFavorite.IsSelected = false;
                _favoritesDataAccess.SaveFavorite(existingSelectedFavorite.ModelToDb(_hearingModel.DemoMode));
            }

            favorite.IsSelected = true;
            // The id assigned by the store is written back onto the object. The duplicate check
            // below depends on it.
            favorite.Id = _favoritesDataAccess.SaveFavorite(favorite.ModelToDb(_hearingModel.DemoMode));

            // Since we are (maybe) using changeable _favoritesDataAccess,
            // we have to make sure the Favorites list is caught up with the databased favorites.
            // Therefore; we make a check to see if Favorites collection contains the new favorite.
            // If it does not contain the new favorite we havent been registered by the events
            // of the data access, and we have to add it manually to the collection.
            if (!Favorites.Any(f => f.Id == favorite.Id))
                Favorites.Add(favorite);

            return favorite;
        }

        /// <summary>
        /// Works like AddFavorite, but leaves Created and the other favorites' selection untouched
        /// and stores the new entry unselected.
        /// </summary>
        public Favorite AddUnmodifiedFavorite(Favorite favorite)
        {
            if (Favorites.Count == _maxNumberOfFavorites)
                throw new MaxNumberOfFavoritesException("Cannot add more favorites to the database. The max number of favorites have been reached!");
            if (!HasFriendlyNameMinLength(favorite.FriendlyName))
                throw new ArgumentException("Cannot create favorite, favorite's FriendlyName must be min {MinNumberOfCharacters} characters long.");
            if (CanAddFavorite() != AddFavoriteEnumStatus.IsPossible)
                throw new ArgumentException("Cannot create favorite, FavoriteManager.CanAddFavorite method returned false.");

            UpdateGainInfo(favorite);

            favorite.IsSelected = false;
            favorite.Id = _favoritesDataAccess.SaveFavorite(favorite.ModelToDb(_hearingModel.DemoMode));

            if (!Favorites.Any(f => f.Id == favorite.Id))
                Favorites.Add(favorite);

            return favorite;
        }

        /// <summary>
        /// Replaces both GainInfo objects rather than editing them, so every field except Bass,
        /// Middle and Treble is reset to GainInfo.Default for the selected instrument. The old
        /// objects are held first because the properties are overwritten before their values are
        /// copied.
        /// </summary>
        private void UpdateGainInfo(Favorite favorite)
        {
            //Since some clients might have created their favorites with a "wrong" version of UI,
            //we need to adjust (if needed) the favorites' gain values.
            //We do this, by making a new GainInfo and insert the previous values gathered from the database.
            var leftGainInfo = favorite.GainInfoLeft;
            var rightGainInfo = favorite.GainInfoRight;
            var selectedHearingInstrument = _hearingSystem.GetHearingInstrumentWithBestAvailableState();

            favorite.GainInfoLeft = GainInfo.Default(selectedHearingInstrument.Info);
            favorite.GainInfoLeft.Bass = leftGainInfo.Bass;
            favorite.GainInfoLeft.Middle = leftGainInfo.Middle;
            favorite.GainInfoLeft.Treble = leftGainInfo.Treble;

            favorite.GainInfoRight = GainInfo.Default(selectedHearingInstrument.Info);
            favorite.GainInfoRight.Bass = rightGainInfo.Bass;
            favorite.GainInfoRight.Middle = rightGainInfo.Middle;
            favorite.GainInfoRight.Treble = rightGainInfo.Treble;
        }

        /// <summary>
        /// Precondition: the favorite must already be in Favorites. Otherwise IndexOf returns -1
        /// and the indexer assignment throws after the store has already been written.
        /// </summary>
        public void UpdateFavoriteBasedOnCurrentHISettings(Favorite favorite)
        {
            var index = Favorites.IndexOf(favorite);

            SetupFavoriteBaseOnHISettings(favorite);
            _favoritesDataAccess.SaveFavorite(favorite.ModelToDb(_hearingModel.DemoMode));

            Favorites[index] = favorite;
        }

        /// <summary>
        /// Copies live instrument settings into the favorite. It returns without changing anything
        /// when no instrument is connected, and feature values are filled only when their feature
        /// group is enabled, so other fields keep whatever they held before.
        /// </summary>
        private void SetupFavoriteBaseOnHISettings(Favorite favorite)
        {
            var hearingInstrument = _hearingSystem.GetConnectedHearingInstrument();
            if (hearingInstrument == null) 
                return;

            var program = hearingInstrument.SelectedProgram;
            favorite.ProgramEnvironmentId = program.UnifiedEnvironmentId;
            favorite.ProgramIndex = (uint) program.Index;


            var leftHearingInstrument = _hearingSystem.Left;
            var rightHearingInstrument = _hearingSystem.Right;

            // Volumes always come from the Left and Right instruments. Gains come from each side
            // only in binaural mode; otherwise both sides take the connected instrument's gain.
            var isBinaural = _hearingSystem.Configuration == HearingSystemConfiguration.Binaural;

            favorite.MicrophoneVolumeLeft = leftHearingInstrument.MicrophoneVolume;
            favorite.GainInfoLeft = (isBinaural ? leftHearingInstrument : hearingInstrument).GainInfo;
            favorite.DeviceVolumeLeft = leftHearingInstrument.DeviceVolume;

            favorite.MicrophoneVolumeRight = rightHearingInstrument.MicrophoneVolume;
            favorite.GainInfoRight = (isBinaural ? rightHearingInstrument : hearingInstrument).GainInfo;
            favorite.DeviceVolumeRight = rightHearingInstrument.DeviceVolume;

            // When no sound-enhancer feature is enabled, the existing enhancer values are kept
            // rather than cleared. The same holds for the tinnitus values below.
            if (program.AnyEnabledHighLevelSoundEnhancerFeatures())
            {
                favorite.NoiseValue = program.GetCurrentFeatureValueNameForFeatureWithName("Pnr.Mode");
                favorite.BeamwidthValue = program.GetCurrentFeatureValueNameForFeatureWithName("Directionality.BeamwidthLevel");
                favorite.BandsplitValue = program.GetCurrentFeatureValueNameForFeatureWithName("Directionality.BandsplitLevel");
                favorite.WindValue = program.GetCurrentFeatureValueNameForFeatureWithName("WindNoiseReduction");
                favorite.SpeechValue = program.GetCurrentFeatureValueNameForFeatureWithName("Speech.Focus");
            }

            if (program.AnyEnabledHighLevelTinnitusManagerFeatures())
            {
                favorite.LowpassCutoffFrequency = program.GetCurrentFeatureValueNameForFeatureWithName("Tsg.LowpassCutoffFrequency");
                favorite.HighpassCutoffFrequency = program.GetCurrentFeatureValueNameForFeatureWithName("Tsg.HighpassCutoffFrequency");
                favorite.AmplitudeModulation = program.GetCurrentFeatureValueNameForFeatureWithName("Tsg.AmplitudeModulationAttenuation");
                favorite.NatucyveZosUnified = program.GetCurrentFeatureValueNameForFeatureWithName("Tsg.NaturalSound.Unified");
            }

            // Runs after ProgramIndex and ProgramEnvironmentId are set above, because the lookup
            // uses them. When no definition is selected, the key becomes an empty string.
            var smartAdjust = _smartAdjustmentManager.GetAdjustmentFromEnvironment((int)favorite.ProgramIndex, (int)favorite.ProgramEnvironmentId);
            favorite.ActiveSmartButtonKey = smartAdjust.SelectedDefinition != null ? smartAdjust.SelectedDefinition.Id : string.Empty;
        }

        /// <summary>
        /// Only the minimum name length is checked. Like UpdateFavoriteBasedOnCurrentHISettings,
        /// this needs the favorite to be present in Favorites.
        /// </summary>
        public void UpdateFavorite(Favorite favorite)
        {
            if (!HasFriendlyNameMinLength(favorite.FriendlyName))
                throw new ArgumentException("Cannot update favorite, favorites FriendlyName must be min {MinNumberOfCharacters} characters long.");

            // IndexOf is taken before the save, and the slot is then reassigned so that observers
            // are notified of the edit.
            var currentIndex = Favorites.IndexOf(favorite);

            _favoritesDataAccess.SaveFavorite(favorite.ModelToDb(_hearingModel.DemoMode));

            Favorites[currentIndex] = favorite;
        }

        /// <summary>
        /// A null argument is ignored. When the store raises events, the list entry is removed
        /// later by FavoritesDataAccessEvents_FavoriteUpdated, not here.
        /// </summary>
        public void DeleteFavorite(Favorite favorite)
        {
            if (favorite == null) return;

            _favoritesDataAccess.DeleteFavorite(favorite.Id);

            // Since we are (maybe) using changeable _favoritesDataAccess,
            // we have to make sure the Favorites list is caught up with the databased favorites.
            // Therefore; we very carefully only remove it from the collection if the data access does not support events.
            // If it does support event, the remove of the favorite is handled in the event handler instead.
            if (_favoritesDataAccess is not IFavoritesDataAccessEvents)
                Favorites.Remove(favorite);
        }

        /// <summary>
        /// Deletes each entry by id, iterating over a snapshot so the loop survives event-driven
        /// removals. Clear then empties the list whether or not events already removed entries.
        /// </summary>
        public void DeleteAllFavorites()
        {
            foreach (var favorite in Favorites.ToList())
               _favoritesDataAccess.DeleteFavorite(favorite.Id);

            Favorites.Clear();
        }

        /// <summary>
        /// Returns the selected favorite only when it matches the given instrument's current
        /// program: the same environment id, the same program index, and equal gains for that
        /// instrument's side. When sound-enhancer features are enabled, all five enhancer values
        /// must also match. In every other case it returns null, including when no instrument is
        /// paired.
        /// </summary>
        public Favorite GetFavoriteBasedOnSelectedHIProgram(IHearingInstrument hearingInstrument)
        {
            if (_hearingSystem.AnyPairedHearingInstruments())
            {
                IProgram currentHIProgram = hearingInstrument.SelectedProgram;

                Favorite favorite = Favorites.FirstOrDefault(x => x.IsSelected);

                if (favorite == null)
                    return null;

                // Volumes are not part of this match, so a favorite still counts as active after a
                // volume change.
                if (favorite.ProgramEnvironmentId == currentHIProgram.UnifiedEnvironmentId
                    && favorite.ProgramIndex == (uint)currentHIProgram.Index && AreGainsEqual(favorite, hearingInstrument))
                {
                    if (currentHIProgram.AnyEnabledHighLevelSoundEnhancerFeatures())
                    {
                        return AcyveZoEnhancerValuesEqual(favorite, currentHIProgram) ? favorite : null;
                    }
                    return favorite;
                }

            }

            return null;
        }

        /// <summary>
        /// Picks the volume fields for the instrument's side. A side other than Left or Right
        /// yields false.
        /// </summary>
        private bool AreVolumesEqual(Favorite favorite, IHearingInstrument hi)
        {
            if (hi.Side == HearingInstrumentSide.Left)
                return AreVolumeLeftEqual(favorite, hi);
            if (hi.Side == HearingInstrumentSide.Right)
                return AreVolumeRightEqual(favorite, hi);
            return false;
        }

        private bool AreVolumeLeftEqual(Favorite favorite, IHearingInstrument hi)
        {
            return favorite.MicrophoneVolumeLeft == hi.MicrophoneVolume
                    && favorite.DeviceVolumeLeft == hi.DeviceVolume;
        }

        private bool AreVolumeRightEqual(Favorite favorite, IHearingInstrument hi)
        {
            return favorite.MicrophoneVolumeRight == hi.MicrophoneVolume
                    && favorite.DeviceVolumeRight == hi.DeviceVolume;
        }

        /// <summary>
        /// Routes to the favorite's left or right GainInfo by instrument side. A side other than
        /// Left or Right never matches.
        /// </summary>
        private bool AreGainsEqual(Favorite favorite, IHearingInstrument hi)
        {
            if (hi.Side == HearingInstrumentSide.Left)
                return AreGainsEqual(favorite.GainInfoLeft, hi);
            if (hi.Side == HearingInstrumentSide.Right)
                return AreGainsEqual(favorite.GainInfoRight, hi);
            return false;
        }

        /// <summary>
        /// Compares only bass, middle and treble. Other GainInfo fields may differ and still count
        /// as equal.
        /// </summary>
        private bool AreGainsEqual(GainInfo favoriteGainInfo, IHearingInstrument hi)
        {
           var hiGainInfo = hi.GainInfo;
           return hiGainInfo.Bass == favoriteGainInfo.Bass
                    && hiGainInfo.Middle == favoriteGainInfo.Middle
                    && hiGainInfo.Treble == favoriteGainInfo.Treble;
        }

        /// <summary>
        /// Compares the five stored value names against the program's current value names. Tinnitus
        /// values are not compared.
        /// </summary>
        private bool AcyveZoEnhancerValuesEqual(Favorite favorite, IProgram hiProgram)
        {
            return favorite.NoiseValue == hiProgram.GetCurrentFeatureValueNameForFeatureWithName("Pnr.Mode")
                    && favorite.BeamwidthValue == hiProgram.GetCurrentFeatureValueNameForFeatureWithName("Directionality.BeamwidthLevel")
                    && favorite.BandsplitValue == hiProgram.GetCurrentFeatureValueNameForFeatureWithName("Directionality.BandsplitLevel")
                    && favorite.WindValue == hiProgram.GetCurrentFeatureValueNameForFeatureWithName("WindNoiseReduction")
                    && favorite.SpeechValue == hiProgram.GetCurrentFeatureValueNameForFeatureWithName("Speech.Focus");
        }

        /// <summary>
        /// Checks every favorite against each paired instrument in turn. A streaming program that
        /// is not fitted deletes the favorite, and a fitted streaming program leaves it untouched.
        /// For a non-streaming program whose slot is unavailable or holds another environment, the
        /// favorite is re-pointed to a slot with its environment, or deleted if none exists.
        /// Anything not deleted must then pass both feature-consistency checks, or it is deleted.
        /// </summary>
        public void DeleteInconsistentFavorites()
        {
            var pairedHearingInstruments = _hearingSystem.GetPairedHearingInstruments();

            foreach (var hearingInstrument in pairedHearingInstruments)
            {
                // Iterate over a copy of the original list to be able to delete elements on the where iterating through the original list.
                foreach (var favorite in Favorites.ToList())
                {
                    // ProgramIndex is stored as uint and cast to the enum, so the lookup uses the
                    // favorite's stored slot number.
                    var program = hearingInstrument.GetProgramForIndex((ProgramIndex)favorite.ProgramIndex);
                    if (program.IsStreamingProgram && !program.IsFitted)
                    {
                        DeleteFavorite(favorite);
                    }
                    else if (!program.IsStreamingProgram)
                    {
                        var deleteNotNeeded = true;
                        // Delete or update the favorite if the environment is different from the program found on ProgramIndex 
                        if (!program.IsAvailable || program.UnifiedEnvironmentId != favorite.ProgramEnvironmentId)
                        {
                            var index = SearchForMovedProgramIndex(hearingInstrument, favorite);
                            if (index == null)
                            {
                                DeleteFavorite(favorite);
                                deleteNotNeeded = false;
                            }
                            else
                            {
                                // UpdateFavorite throws ArgumentException if the name is shorter
                                // than the minimum, which would stop the whole scan.
                                favorite.ProgramIndex = index.Value;
                                UpdateFavorite(favorite);
                                // The program is looked up again so that the consistency checks
                                // below use the slot the favorite now points to.
                                program = hearingInstrument.GetProgramForIndex((ProgramIndex)favorite.ProgramIndex);
                            }
                        }

                        // Delete the favorite if it has values that are different from the program
                        if (deleteNotNeeded)
                        {
                            // The checks use the program found at the favorite's current index,
                            // including when ProgramIndex was just changed.
                            if (!IsFavoriteConsistentWithProgramsSoundEnhancementFeatures(favorite, program) ||
                                !IsFavoriteConsistentWithProgramsTinnitusManagerFeatures(favorite, program))
                            {
                                DeleteFavorite(favorite);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scans Program1 to Program4 and returns the first index that holds an available program
        /// with the same environment. It returns null only when none does in that range.
        /// </summary>
        private ushort? SearchForMovedProgramIndex(IHearingInstrument hearingInstrument, Favorite favorite)
        {
            // Check to see if the favorite's environment is present in another of the HI programs. If is, return the index value.
            for (var i = ProgramIndex.Program1; i <= ProgramIndex.Program4; i++)
            {
                // i++ on the enum steps its underlying value by one, so every integer between
                // Program1 and Program4 is visited.
                var program = hearingInstrument.GetProgramForIndex(i);
                if ((ushort) i == favorite.ProgramIndex && program.IsAvailable &&
                    program.UnifiedEnvironmentId == favorite.ProgramEnvironmentId)
                {
                    return (ushort) i;
                }

                //check for program index with same unified environment id if index was found
                if ((ushort) i != favorite.ProgramIndex && program.IsAvailable &&
                    program.UnifiedEnvironmentId == favorite.ProgramEnvironmentId)
                {
                    return (ushort) i;
                }
            }

            return null;
        }

        /// <summary>
        /// Checks that each stored enhancer value name still exists in the program's feature
        /// descriptors. Beamwidth and bandsplit are validated only as a pair.
        /// </summary>
        private bool IsFavoriteConsistentWithProgramsSoundEnhancementFeatures(Favorite favorite, IProgram programFavorite)
        {
            bool speechValueIsEmpty = string.IsNullOrWhiteSpace(favorite.SpeechValue);
            bool noiseValueIsEmpty = string.IsNullOrWhiteSpace(favorite.NoiseValue);
            bool beamwidthLevelValueIsEmpty = string.IsNullOrWhiteSpace(favorite.BeamwidthValue);
            bool bandsplitLevelValueIsEmpty = string.IsNullOrWhiteSpace(favorite.BandsplitValue);
            bool windValueIsEmpty = string.IsNullOrWhiteSpace(favorite.WindValue);

            // A favorite with no beamwidth, bandsplit, noise or wind value is treated as
            // consistent even if it has a speech value, which is then left unchecked.
            if (beamwidthLevelValueIsEmpty && bandsplitLevelValueIsEmpty && noiseValueIsEmpty && windValueIsEmpty)
            {
                return true;
            }
            else
            {
                if (!speechValueIsEmpty && !CheckFeatureValueName(favorite.SpeechValue, "Speech.Focus", programFavorite))
                    return false;

                if (!noiseValueIsEmpty && !CheckFeatureValueName(favorite.NoiseValue, "Pnr.Mode", programFavorite))
                    return false;

                // If only one of beamwidth and bandsplit is set, neither is checked.
                if (!beamwidthLevelValueIsEmpty && !bandsplitLevelValueIsEmpty)
                {
                    if(!CheckFeatureValueName(favorite.BeamwidthValue, "Directionality.BeamwidthLevel", programFavorite))
                        return false;

                    if(!CheckFeatureValueName(favorite.BandsplitValue, "Directionality.BandsplitLevel", programFavorite))
                        return false;
                }

                if(!windValueIsEmpty && !CheckFeatureValueName(favorite.WindValue, "WindNoiseReduction", programFavorite))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Each non-empty tinnitus value must name a valid value of its feature. When all four are
        /// blank, the result depends only on whether TSG is enabled in the program.
        /// </summary>
        private bool IsFavoriteConsistentWithProgramsTinnitusManagerFeatures(Favorite favorite, IProgram programFavorite)
        {
            bool favoriteValuesAreEmpty = string.IsNullOrWhiteSpace(favorite.AmplitudeModulation) &&
                                           string.IsNullOrWhiteSpace(favorite.LowpassCutoffFrequency) &&
                                           string.IsNullOrWhiteSpace(favorite.HighpassCutoffFrequency) &&
                                           string.IsNullOrWhiteSpace(favorite.NatucyveZosUnified);
            // A favorite without tinnitus values stays consistent only for a program with TSG
            // disabled. Otherwise it is deleted by the caller.
            if (favoriteValuesAreEmpty)
            {
                return !programFavorite.TSGEnabled;
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(favorite.AmplitudeModulation) && !CheckFeatureValueName(favorite.AmplitudeModulation, "Tsg.AmplitudeModulationAttenuation", programFavorite))
                    return false;

                if (!string.IsNullOrWhiteSpace(favorite.LowpassCutoffFrequency) && !CheckFeatureValueName(favorite.LowpassCutoffFrequency, "Tsg.LowpassCutoffFrequency", programFavorite))
                    return false;

                if (!string.IsNullOrWhiteSpace(favorite.HighpassCutoffFrequency) && !CheckFeatureValueName(favorite.HighpassCutoffFrequency, "Tsg.HighpassCutoffFrequency", programFavorite))
                    return false;

                if (!string.IsNullOrWhiteSpace(favorite.NatucyveZosUnified) && !CheckFeatureValueName(favorite.NatucyveZosUnified, "Tsg.NaturalSound.Unified", programFavorite))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false for a blank value name, a missing descriptor, missing value descriptors,
        /// or a name that the descriptor does not list.
        /// </summary>
        private bool CheckFeatureValueName(string valueName, string featureName, IProgram programFavorite)
        {
            if (string.IsNullOrWhiteSpace(valueName))
                return false;

            var featureDescriptor = programFavorite.GetFeatureDescriptorForFeatureWithName(featureName);
            // GetIndexOfFeatureValueWithName returns -1 for a name it does not find.
            return featureDescriptor != null && featureDescriptor.FeatureValueDescriptors != null &&
                   featureDescriptor.GetIndexOfFeatureValueWithName(valueName) != -1;
        }

        /// <summary>
        /// The checks run in order and the first failure decides the status, so a disconnected
        /// system reports IsNotConnectedToHI even when the list is full.
        /// </summary>
        public AddFavoriteEnumStatus CanAddFavorite()
        {
            if (!_hearingSystem.HearingSystemFullyConnected())
                return AddFavoriteEnumStatus.IsNotConnectedToHI;
            // Streaming alone does not block an add. It returns InStreamerAndMixInActive only if
            // some connected instrument also has mix-in in a state other than Inactive.
            if (_hearingSystem.GetConnectedHearingInstruments().Any(x => x.SelectedProgram.IsStreamingProgram))
            {
                if (_hearingSystem.GetConnectedHearingInstruments().Any(x => x.MixInState != HIMixInState.Inactive))
                    return AddFavoriteEnumStatus.InStreamerAndMixInActive;
            }
            if (_hearingSystem.GetConnectedHearingInstruments().Any(x => x.SelectedProgram.IsAutoProgram))
                return AddFavoriteEnumStatus.InAutoProgram;
            // Any connected instrument whose selected program has environment id 9 reports InDAI.
            if (_hearingSystem.GetConnectedHearingInstruments().Any(x => x.SelectedProgram.UnifiedEnvironmentId == 9u))
                return AddFavoriteEnumStatus.InDAI;
            // In binaural mode both sides must have the same selected program index, because a
            // favorite stores a single ProgramIndex.
            if (_hearingSystem.Configuration == HearingSystemConfiguration.Binaural && !(_hearingSystem.Left.SelectedProgramIndex == _hearingSystem.Right.SelectedProgramIndex))
                return AddFavoriteEnumStatus.TwoDifferentPrograms;
            if (!FavoritesFreeSlots())
                return AddFavoriteEnumStatus.MaximumNumberExceeded;
            
            return AddFavoriteEnumStatus.IsPossible;
        }

        public bool HasFavorites()
        {
            return Favorites.Count > 0;
        }

        public bool HasRegionbasedFavorites()
        {
            return true;
        }

        public bool FavoritesFreeSlots()
        {
            return Favorites.Count < _maxNumberOfFavorites;
        }

        /// <summary>
        /// A null name fails. The length counts UTF-16 code units, as string.Length does.
        /// </summary>
        public bool HasFriendlyNameMinLength(string friendlyName)
        {
            return friendlyName != null && friendlyName.Length >= _minNumberOfCharacters;
        }

        public bool HasFriendlyNameMaxLength(string friendlyName)
        {
             return friendlyName != null && friendlyName.Length <= _maxNumberOfCharacters;
        }

        /// <summary>
        /// Uses ordinal, case-sensitive equality, so names differing only in case count as unique.
        /// </summary>
        public bool IsFriendlyNameUnique(string friendlyName)
        {
            return Favorites.Count == 0 || !Favorites.Any(x => x.FriendlyName == friendlyName);
        }

       /// <summary>
       /// Builds an unsaved favorite that is not added to Favorites. If no instrument is connected,
       /// it comes back with default values.
       /// </summary>
       public Favorite CreateFavoriteSnapShotFromHI()
        {
            var favorite = new Favorite();
            SetupFavoriteBaseOnHISettings(favorite);
            return favorite;
        }

        public int CountFavoritesWithGeotag()
        {
           return Favorites.Count(f => f.LocationEnabled);
        }

        /// <summary>
        /// Detaches before attaching so that the old system's events no longer reach this manager.
        /// Refresh runs last so that any reload reads the new _hearingSystem.
        /// </summary>
        private void OnCurrentHearingSystemChanged(IHearingSystem oldHearingSystem, IHearingSystem newHearingSystem)
        {
            DetachFromHearingSystem(oldHearingSystem);
            AttachToHearingSystem(newHearingSystem);

            Refresh();
        }

        /// <summary>
        /// Subscribes to both sides' property changes and to the system-level configuration and
        /// fitting events. The Left and Right instances are read once here, and
        /// DetachFromHearingSystem must unsubscribe the same instances.
        /// </summary>
        private void AttachToHearingSystem(IHearingSystem newHearingSystem)
        {
            _hearingSystem = newHearingSystem;

            _hearingSystem.Left.PropertyChanged += OnHiPropertyChanged;
            _hearingSystem.Right.PropertyChanged += OnHiPropertyChanged;
            _hearingSystem.HearingSystemConfigurationChanged += OnHearingSystemConfigurationChanged;
            _hearingSystem.HearingSystemFittingChanged += OnHearingSystemFittingChanged;
        }

        private void DetachFromHearingSystem(IHearingSystem oldHearingSystem)
        {
            oldHearingSystem.Left.PropertyChanged -= OnHiPropertyChanged;
            oldHearingSystem.Right.PropertyChanged -= OnHiPropertyChanged;
            oldHearingSystem.HearingSystemConfigurationChanged -= OnHearingSystemConfigurationChanged;
            oldHearingSystem.HearingSystemFittingChanged -= OnHearingSystemFittingChanged;
        }

        /// <summary>
        /// Only the State and SelectedProgramIndex properties are acted on. Any other property
        /// change is ignored.
        /// </summary>
        private void OnHiPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The cast through "as" yields null for a sender of another type, and the trace line
            // then dereferences it.
            var hearingInstrument = sender as HearingInstrument;

            if (e.PropertyName == nameof(HearingInstrument.State))
            {
                // The log line is written only when an instrument is connected and no installation
                // is in progress. The event below is raised in all cases.
                if (_hearingSystem.AnyConnectedHearingInstruments() && !ROSCacheHelper.HasOngoingInstallations())
                {
                    var oppositeHearingInstrument = hearingInstrument.Side == HearingInstrumentSide.Left ? _hearingSystem.Right : _hearingSystem.Left;
                    logger.Trace("HI side {0} - HI State {1} - Opposite State {2} ", hearingInstrument.Side, hearingInstrument.State, oppositeHearingInstrument.State);
                }
                CanAddFavoriteEvent.Raise(this, EventArgs.Empty);
            }
            else if (e.PropertyName == nameof(HearingInstrument.SelectedProgramIndex))
            {
                CanAddFavoriteEvent.Raise(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The None configuration is skipped, so favorites are not cleaned up against a system with
        /// no instruments configured.
        /// </summary>
        private void OnHearingSystemConfigurationChanged(HearingSystemConfiguration hearingSystemConfiguration)
        {
            if (hearingSystemConfiguration != HearingSystemConfiguration.None)
            {
                DeleteInconsistentFavorites();
            }
        }

        /// <summary>
        /// Every fitting change re-validates all favorites against the newly fitted programs.
        /// </summary>
        private void OnHearingSystemFittingChanged()
        {
            DeleteInconsistentFavorites();
        }
    }
}
