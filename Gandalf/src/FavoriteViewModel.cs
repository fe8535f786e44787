/*
 * Wraps a Favorite for editing. The property setters write straight into Model, and the name,
 * location switch and coordinate setters also make the owning details view model re-check
 * SaveCommand. The Has...Changed properties compare Model against the base class's OriginalModel,
 * and HasChanges combines them with the ShortcutChanged flag that is set from outside. A name is
 * valid when it has three to thirteen text elements, does not match another favorite's name
 * ignoring case, and the hearing system reports full connection.
 */
#pragma warning disable RS0016
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using Gandalf.Classes;
using Gandalf.Favorites;
using Gandalf.ViewModels;
using Gandalf.Services.Navigation;
using CyveZo.App.Model;
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.Gandalf.Extensions;

namespace Gandalf
{
    public class FavoriteViewModel : AbstractEditViewModel<Favorite>
    {
        /// <summary>
        /// _owner may be null; each use goes through ?., so a favorite with no owner still edits
        /// but refreshes no save command.
        /// </summary>
        readonly FavoritesDetailsViewModel _owner;
        readonly IHearingModel _hearingModel;
        readonly IFavoriteManager _favoriteManager;
        bool _shortcutChanged;

        public override void Prepare(Favorite parameter)
        {
        }

        public FavoriteViewModel(FavoritesDetailsViewModel owner,
                                 Favorite model,
                                 IHearingModel hearingModel,
                                 IFavoriteManager favoriteManager)
            : base(model)
        {
            _owner = owner;
            // hearingModel and favoriteManager are required here, while owner may be null.
            _hearingModel = hearingModel ?? throw new ArgumentNullException("hearingModel");
            _favoriteManager = favoriteManager ?? throw new ArgumentNullException("favoriteManager");
        }

        /// <summary>
        /// EditMode is false only for Id 0; any other Id, such as 5, makes it true.
        /// </summary>
        public bool EditMode { get { return Id != 0; } }

        public int Id { get { return Model.Id; } }

        public string Name {
            get { return Model.FriendlyName; }
            set {
                if (value != Model.FriendlyName) {
                    // When the stored name is empty and the input is blank, Model is left as it
                    // is, but the notification still fires so a bound field showing "   " is reset
                    // to the stored empty name.
                    if (string.IsNullOrEmpty(Model.FriendlyName) && string.IsNullOrWhiteSpace(value)) {
                        RaisePropertyChanged("Name");
                        return;
                    }
                    Model.FriendlyName = value;
                    RaisePropertyChanged("Name");
                    _owner?.SaveCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public bool ShortcutChanged {
            get { return _shortcutChanged; }
            set {
                if (value != _shortcutChanged) {
                    _shortcutChanged = value;
                    RaisePropertyChanged("ShortcutChanged");
                    _owner?.SaveCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public uint ProgramIndex { get { return Model.ProgramIndex; } }

        public uint ProgramEnvironmentId { get { return Model.ProgramEnvironmentId; } }

        public bool LocationEnabled {
            get { return Model.LocationEnabled; }
            set {
                if (value != Model.LocationEnabled) {
                    Model.LocationEnabled = value;
                    RaisePropertyChanged("LocationEnabled");
                    _owner?.SaveCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public MapState MapState {
            get { return Model.MapState; }
            set {
                if (value != Model.MapState) {
                    Model.MapState = value;
                    // MapState, Address1 and Address2 do not refresh the save command, and none of
                    // them feed HasChanges.
                    RaisePropertyChanged("MapState");
                }
            }
        }

        public double Longitude {
            get { return Model.Longitude; }
            set {
                // Any difference larger than Double.Epsilon counts as a change, so 10.0 to
                // 10.0000001 updates Model, while writing the same value does nothing.
                if (Math.Abs(Longitude - value) > Double.Epsilon) {
                    Model.Longitude = value;
                    RaisePropertyChanged("Longitude");
                    _owner?.SaveCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public double Latitude {
            get { return Model.Latitude; }
            set {
                if (Math.Abs(Model.Latitude - value) > Double.Epsilon) {
                    Model.Latitude = value;
                    RaisePropertyChanged("Latitude");
                    _owner?.SaveCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public string Address1 {
            get { return Model.Address1; }
            set {
                if (value != Model.Address1) {
                    Model.Address1 = value;
                    RaisePropertyChanged("Address1");
                }
            }
        }

        public string Address2 {
            get { return Model.Address2; }
            set {
                if (value != Model.Address2) {
                    Model.Address2 = value;
                    RaisePropertyChanged("Address2");
                }
            }
        }

        public byte CurrentVolumeLeft => Model.MicrophoneVolumeLeft.CurrentVolume;

        public byte CurrentVolumeRight => Model.MicrophoneVolumeRight.CurrentVolume;

        private bool IsNameTooShort(string name)
        {
            // Returns true if the number of graphemes is less than three
            const int min = 3;
            // Trims before counting and counts text elements, not chars: " ab " trims to 2
            // elements, which is too short, and e followed by a combining accent counts as one
            // element.
            return StringInfo.ParseCombiningCharacters(name.Trim()).Count() < min;
        }

        private bool IsNameTooLong(string name)
        {
            // Returns true if the number of graphemes is greater than 13
            const int max = 13;
            // There is no trim here, so surrounding spaces count: twelve letters plus two trailing
            // spaces make 14 elements, which is too long.
            return StringInfo.ParseCombiningCharacters(name).Count() > max;
        }

        public bool IsNameDuplicate()
        {
            // Only a changed name can be a duplicate, so a favorite keeping its own stored name is
            // never reported; the match uses the current culture and ignores case, so "Home"
            // clashes with "home".
            return HasNameChanged && _favoriteManager.Favorites.Any(x => Name.Equals(x.FriendlyName, StringComparison.CurrentCultureIgnoreCase));
        }

        public bool IsValidNameDuringEdit()
        {
            // A duplicate fails at once; otherwise the name must be non-blank and 3 to 13 elements
            // long, and the current hearing system must report full connection.
            if (IsNameDuplicate())
            {
                return false;
            }
            // It's valid if it is not empty, not too short, not too long, and the HA is connected
            return (!string.IsNullOrWhiteSpace(Name) && !IsNameTooShort(Name) && !IsNameTooLong(Name) && _hearingModel.CurrentHearingSystem.HearingSystemFullyConnected());
        }

        public bool HasNameChanged {
            // Ignores case, so renaming "home" to "Home" is not a change and does not set
            // HasChanges.
            get { return !Name.Equals(OriginalModel.FriendlyName, System.StringComparison.CurrentCultureIgnoreCase); }
        }

        public bool HasLocationChanged {
            // Reports the result of PositionDiffersFrom between the edited and the original model.
            get { return Model.PositionDiffersFrom(OriginalModel); }
        }

        public bool HasLocationEnabledChanged {
            get { return (LocationEnabled != OriginalModel.LocationEnabled); }
        }

        public bool HasChanges {
            // By not checking the rest of the fields, we make it fail-safe. If we forget to update with regards to a new field in the model
            // our detection of whether any fields have been changed will still work. The downside of this is that we could send the
            // same command twice in case some field is not updated properly.
            get {
                // ShortcutChanged is the only input here that is not computed from Model against
                // OriginalModel; it has to be set by whoever edits the shortcut.
                return (HasNameChanged || HasLocationEnabledChanged || HasLocationChanged || ShortcutChanged);
            }
        }
    }
}
