/*
 * Presents one hearing-program entry in a selectable list. It copies its selected and enabled
 * state to its icon and name label, and reports selection and move events to an optional owner.
 * ReflectBasedOnProgram fills the item from a ProgramInformation and must run before
 * ReflectEnabledState, which does nothing while no program is set. Enabled state then comes from
 * the charging manager and the program manager. Any of four conditions disables the item: booting
 * from charging, IsHIsConnected being false, an unselected streamer program during mix-in, or a
 * non-auto program while auto-program is active.
 */
namespace Gandalf.Home.Program
{
    using System;
    using Gandalf.Classes;
    using Gandalf.Favorites;
    using Gandalf.Managers;
    using Gandalf.ViewModels.Common;
    using Gandalf.ViewModels.Common.ListItemBases;
    using MvvmCross;

    public class ProgramItemViewModel : UISelectorViewModel
    {
        /// <summary>
        /// Optional receiver of selection and move events. It is null when the item is built
        /// through the single-argument constructor, and then no notifications are sent.
        /// </summary>
        private readonly IProgramItemViewModelOwner owner;
        private readonly IProgramManager _programManager;
        private readonly IChargingManager _chargingManager;

        private float titleAlpha;

        private LabelViewModel name;

        private bool fadeLabel;

        private bool sideVisible;

        private bool tsgVisible;

        private StringsIds sideLabel;

        public IconViewModel Icon { get; set; }

        public LabelViewModel Name
        {
            get => name;
            set
            {
                name = value;
                RaisePropertyChanged(() => Name);
            }
        }

        public ProgramInformation ProgramInformation
        {
            private set;
            get;
        }

        public uint EnvironmentId
        {
            private set;
            get;
        }

        public Favorite Favorite { set; get; }

        public ProgramItemViewModel(IProgramItemViewModelOwner owner, ColorStyles colorStyle)
        {
            this.owner = owner;
            // Name and Icon are created first, so every later step, including the setters that
            // copy state into them, has both objects to work on.
            Initialize();
            ColorStyle = colorStyle;
            // Items without an owner start with a fully opaque title (alpha 1); owned items start
            // at 0.
            TitleAlpha = owner == null ? 1 : 0;
            _programManager = Mvx.IoCProvider.GetSingleton<IProgramManager>();
            _chargingManager = Mvx.IoCProvider.GetSingleton<IChargingManager>();
        }

        public ProgramItemViewModel(ColorStyles colorStyle) : this(null, colorStyle)
        {
        }

        private void Initialize()
        {
            Name = new LabelViewModel();
            Icon = new IconViewModel();
        }

        public override bool Selected
        {
            get => base.Selected;
            // Only a real change propagates. The new value is copied to Icon and Name, and the
            // owner is told only when the item becomes selected, not when it is deselected.
            set
            {
                if (value != base.Selected)
                {
                    base.Selected = value;
                    Icon.Selected = value;
                    Name.Selected = value;

                    if (value && owner != null)
                    {
                        owner.WasSelected(this);
                    }
                }
            }
        }

        public override bool Enabled
        {
            get => base.Enabled;
            set
            {
                if (base.Enabled != value)
                {
                    base.Enabled = value;
                    Icon.Enabled = value;
                    Name.Enabled = value;

                    // An item that was already selected and becomes enabled again is reported to
                    // the owner as a fresh selection.
                    if (value && Selected && owner != null)
                    {
                        owner.WasSelected(this);
                    }
                }
            }
        }

        public override bool Moved
        {
            get => base.Moved;
            set
            {
                // Unlike Selected and Enabled, there is no change check, so every assignment of
                // true calls the owner's DoMove, even if Moved was already true.
                base.Moved = value;
                if (value && owner != null)
                {
                    owner.DoMove(this);
                }
            }
        }

        public bool TSGVisible
        {
            get => tsgVisible;
            set
            {
                this.SetProperty(ref tsgVisible, value);
            }
        }

        public bool SideVisible
        {
            get => sideVisible;
            set
            {
                if (sideVisible != value)
                {
                    sideVisible = value;
                    RaisePropertyChanged();
                }
            }
        }

        public StringsIds SideLabel
        {
            get => sideLabel;
            set
            {
                // Compared with Equals, so an equal label raises no change notification.
                if (!value.Equals(sideLabel))
                {
                    sideLabel = value;
                    RaisePropertyChanged();
                }
            }
        }

        public float TitleAlpha
        {
            get => titleAlpha;
            set
            {
                if (titleAlpha != value)
                {
                    titleAlpha = value;
                    RaisePropertyChanged();
                }
            }
        }

        public bool FadeLabel
        {
            get => fadeLabel;
            set
            {
                if (fadeLabel != value)
                {
                    fadeLabel = value;
                    RaisePropertyChanged();
                }
            }
        }

        public string TSGIcon
        {
            get => "prg_tsg_s";
        }

        internal override void SetupColors()
        {
            Name.ColorStyle = ColorStyle;
            Icon.ColorStyle = ColorStyle;

            if (Icon != null)
            {
                Icon.SelectedColor = Theme.BrandAlternate;
                Icon.NormalColor = Theme.Element;
                Icon.DisabledColor = Theme.ButtonStyle.DisabledColor;
            }

            if (Name != null)
            {
                Name.FontStyle = Theme.FontStyles.IconLabelActive;
                Name.SelectedColor = Theme.BrandAlternate;
                Name.NormalColor = Theme.Element;
                Name.DisabledColor = Theme.ButtonStyle.DisabledColor;
            }
        }

        public void ReflectBasedOnProgram(ProgramInformation pi)
        {
            // The name text carries a UI test id and uses the program manager's display name for
            // pi rather than a field of pi.
            Name.Text = new StringsIds(UITestIDs.ProgramInformationName, _programManager.GetProgramInformationName(pi));
            Icon.IconName = pi.Icon;
            ProgramInformation = pi;
            EnvironmentId = pi.EnvironmentId;
            TSGVisible = IsTsgIconVisible(pi);
        }

        /// <summary>
        /// The TSG icon stays hidden during mix-in whatever the program supports; otherwise the
        /// program manager decides for each program.
        /// </summary>
        private bool IsTsgIconVisible(ProgramInformation pi)
        {
            if (_programManager.IsMixIn)
            {
                return false;
            }
            return _programManager.IsTSGEnabled(pi);
        }

        public void ReflectEnabledState()
        {
            // Without a program from ReflectBasedOnProgram there is nothing to judge, so Enabled
            // keeps its current value.
            if (ProgramInformation == null)
            {
                return;
            }

            if (IsProgramDisabled())
            {
                Enabled = false;
            }
            else
            {
                Enabled = true;
            }
        }

        private bool IsProgramDisabled()
        {
            // The checks run in order and the first true one disables the item; the
            // program-specific checks come last because they read ProgramInformation.
            if (_chargingManager.BootFromCharging)
            {
                return true;
            }
            if (!_programManager.IsHIsConnected)
            {
                return true;
            }
            if (_programManager.IsMixIn && IsUnSelectedStreamer())
            {
                return true;
            }
            if (_programManager.IsInAutoProgram && !_programManager.IsProgramAutoProgram(ProgramInformation))
            {
                return true;
            }
            return false;
        }

        private bool IsUnSelectedStreamer()
        {
            return IsStreamerProgram(ProgramInformation) && !_programManager.IsProgramInformationSelected(ProgramInformation);
        }

        private bool IsStreamerProgram(ProgramInformation pi)
        {
            // Only program indexes 6, 7 and 8 count as streamer programs here.
            return pi.Index == 6 || pi.Index == 7 || pi.Index == 8;
        }

        /// <summary>
        /// Returns the last Enabled value, so it is current only after ReflectEnabledState has run
        /// or Enabled has been set directly.
        /// </summary>
        public bool CanSelectProgram()
        {
            return Enabled;
        }
    }
}
