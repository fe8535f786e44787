/*
 * Builds the menu of assistant shortcuts and shows, for each entry, whether a shortcut phrase
 * already exists. ShortcutsViewModel rebuilds the menu from two manager flags: program sections
 * for manual, streamer and favorite programs, then a mute/unmute section. Each entry is a
 * ShortcutViewModel subclass that asks the shortcut manager for its shortcut in UpdateState and
 * shows either a plus icon or the quoted phrase. RebuildMenu runs from InitFromBundle and ends
 * with UpdateMenu, which refreshes states without recreating entries.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.Managers;
using Gandalf.Managers.AIAssistantManager;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Terms;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using CyveZo.App.Tracking;

namespace Gandalf.ViewModels.More
{
    /// <summary>
    /// Both methods return the collection they were given, so section calls can be chained.
    /// </summary>
    static class ObservableExtensions
    {
        public static ObservableCollection<MenuItemGroupViewModel> AddProgramSection(this ObservableCollection<MenuItemGroupViewModel> groups, IProgramManager programManager, string title, Func<ProgramInformation, bool> query)
        {
            // Each query runs over all available programs on its own, so a program matching
            // several predicates appears in several sections.
            var shortcutViewModels = programManager.AvailableProgramDefinitions
                .Where(query)
                .Select(pi => new ProgramShortcutViewModel(typeof(AboutViewModel))
                {
                    Text = new Classes.StringsIds(UITestIDs.AIAssistantShortcutName, pi.NameHi),
                    ProgramInformation = pi,
                    Icon = new IconViewModel()
                    {
                        IconName = pi.IconExtraSmall,
                        NormalColor = SharedThemeManager.LightTheme.Element
                    },
                    AccessoryType = MenuItemAccessoryType.None
                });

            // A section is added only when at least one program matches, so empty sections never
            // appear.
            if (shortcutViewModels.Any() == true)
            {
                groups.Add(new MenuItemGroupViewModel()
                {
                    HeaderText = new Classes.StringsIds(title),
                    Items = new ObservableCollection<MenuSimpleItemViewModel>(shortcutViewModels)
                });
            }

            return groups;
        }

        public static ObservableCollection<MenuItemGroupViewModel> AddToggleMuteSection(this ObservableCollection<MenuItemGroupViewModel> groups, string title)
        {
            // The array always has two entries, mute first, so the Any check below is always true
            // and this section is always added.
            var shortcutViewModels = new bool[] {true, false} // first mute, then unmute
                .Select(muted => new ToggleMuteShortcutViewModel(typeof(AboutViewModel))
                {
                    Text = new Classes.StringsIds(muted ? "SiriToggelMuteShortcutTitleMute" : "SiriToggelMuteShortcutTitleUnmute"),
                    Muted = muted,
                    Icon = new IconViewModel()
                    {
                        IconName = muted ? "prg_mute_xs" : "prg_unmute_xs",
                        NormalColor = SharedThemeManager.LightTheme.Element
                    },
                    AccessoryType = MenuItemAccessoryType.None
                });

            if (shortcutViewModels.Any() == true)
            {
                groups.Add(new MenuItemGroupViewModel()
                {
                    HeaderText = new Classes.StringsIds(title),
                    Items = new ObservableCollection<MenuSimpleItemViewModel>(shortcutViewModels)
                });
            }

            return groups;
        }
    }

    /// <summary>
    /// Base for a shortcut entry; the phrase label and add icon start empty until UpdateState fills
    /// them from the shortcut manager.
    /// </summary>
    public abstract class ShortcutViewModel : MenuItemViewModel
    {
        protected LabelViewModel _shortcutLabel;
        protected IconViewModel _addIcon;
        protected IMvxCommand _selectedCommand;

        /// <summary>
        /// Each subclass selects which shortcut to ask the manager for.
        /// </summary>
        abstract protected Task<IAIShortcut> GetShortcut(IAIShortcutManager manager);

        public ShortcutViewModel(Type destinationViewModelType, object parameterValues = default) : base(destinationViewModelType, parameterValues)
        {
            _shortcutLabel = new LabelViewModel()
            {
                FontStyle = SharedThemeManager.LightTheme.FontStyles.Button2,
                Text = new StringsIds(UITestIDs.AIAssistantShortcutPhrase, "")
            };
            _addIcon = new IconViewModel()
            {
                NormalColor = SharedThemeManager.LightTheme.Brand,
                IconName = ""
            };
        }

        public LabelViewModel ShortcutLabel
        {
            get => _shortcutLabel;
            set => SetProperty(ref _shortcutLabel, value);
        }

        public IconViewModel AddIcon
        {
            get => _addIcon;
            set => SetProperty(ref _addIcon, value);
        }

        public IMvxCommand? SelectedCommand
        {
            get => _selectedCommand;
            set => SetProperty(ref _selectedCommand, value);
        }

        /// <summary>
        /// A null shortcut or an empty phrase shows an enabled plus icon and an empty label;
        /// otherwise the icon is cleared and disabled and the label shows the phrase in quotes,
        /// e.g. Next program becomes "Next program" with quote marks.
        /// </summary>
        public async Task UpdateState(IAIShortcutManager manager)
        {
            var shortcut = await GetShortcut(manager);
            if (string.IsNullOrEmpty(shortcut?.Phrase))
            {
                // The existing icon and label objects are changed in place rather than replaced.
                _addIcon.IconName = "icon_plus_s";
                _addIcon.Enabled = true;
                _shortcutLabel.Text = new Classes.StringsIds(UITestIDs.AIAssistantShortcutPhrase, "");
            }
            else
            {
                _addIcon.IconName = "";
                _addIcon.Enabled = false;
                _shortcutLabel.Text = new Classes.StringsIds(UITestIDs.AIAssistantShortcutPhrase, $"\"{shortcut.Phrase}\"");
            }
        }
    }

    public class ProgramShortcutViewModel : ShortcutViewModel
    {
        protected ProgramInformation _programInformation;

        public ProgramShortcutViewModel(Type destinationViewModelType, object parameterValues = default) : base(destinationViewModelType, parameterValues)
        {}

        public ProgramInformation? ProgramInformation
        {
            get => _programInformation;
            set => SetProperty(ref _programInformation, value);
        }

        protected override async Task<IAIShortcut> GetShortcut(IAIShortcutManager manager)
        {
            // The manager gets whatever ProgramInformation holds, including null if it was never
            // set.
            return await manager.GetShortcutForProgramInformation(ProgramInformation);
        }
    }

    public class ToggleMuteShortcutViewModel : ShortcutViewModel
    {
        protected bool _muted;

        public ToggleMuteShortcutViewModel(Type destinationViewModelType, object parameterValues = default) : base(destinationViewModelType, parameterValues)
        { }

        public bool Muted
        {
            get => _muted;
            set => SetProperty(ref _muted, value);
        }

        protected override async Task<IAIShortcut> GetShortcut(IAIShortcutManager manager)
        {
            // The lookup depends only on the muted flag, so the two entries of the mute section
            // ask for different shortcuts.
            return await manager.GetShortcutForToggleMute(_muted);
        }
    }

    public class ShortcutsViewModel : MvxViewModel
    {
        private readonly IProgramManager _programManager;
        private readonly IAIShortcutManager _shortcutManager;
        private readonly IMvxNavigationService _navigationService;
        private readonly ITracker _tracker;

        public ShortcutsViewModel(IProgramManager programManager, IAIShortcutManager shortcutManager, IMvxNavigationService navigationService, ITracker tracker)
        {
            _programManager = programManager ?? throw new ArgumentNullException(nameof(programManager));
            _shortcutManager = shortcutManager ?? throw new ArgumentNullException(nameof(shortcutManager));
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
            _tracker = tracker ?? throw new ArgumentNullException(nameof(tracker));
        }

        private MenuViewModel _menu;
        public MenuViewModel Menu
        {
            get => _menu;
            set => SetProperty(ref _menu, value);
        }
        protected override void InitFromBundle(IMvxBundle parameters)
        {
            base.InitFromBundle(parameters);
            // The menu is built once the navigation bundle has been applied.
            RebuildMenu();
        }

        /// <summary>
        /// Every call creates a new MenuViewModel and replaces the previous one; sections come in
        /// the order programs, streamers, favorites, then mute.
        /// </summary>
        public void RebuildMenu()
        {
            Menu = new MenuViewModel(_tracker, _navigationService)
            {
                Groups = new ObservableCollection<MenuItemGroupViewModel>()
            };

            // Program sections appear only when the shortcut manager handles program change
            // shortcuts.
            if (_shortcutManager.HandlesProgramChangeShortcuts)
            {
                Menu.Groups
                    .AddProgramSection(_programManager, "ProgOverviewSectionHeaderPrograms", (pi) => { return _programManager.IsManualProgram(pi); })
                    .AddProgramSection(_programManager, "ProgOverviewSectionHeaderStreamers", (pi) => { return _programManager.IsStreamerProgram(pi); })
                    .AddProgramSection(_programManager, "ProgOverviewSectionHeaderFavorites", (pi) => { return _programManager.IsFavorite(pi); });
            }

            if (_shortcutManager.HandlesVolumeShortcuts)
            {
                Menu.Groups
                    .AddToggleMuteSection("SiriSuggestionMute");
            }

            UpdateMenu();
        }

        /// <summary>
        /// Requires RebuildMenu to have run, since _menu is read without a null check; items that
        /// are not shortcuts are skipped by OfType.
        /// </summary>
        public void UpdateMenu()
        {
            foreach (var menuGroup in _menu.Groups)
            {
                var shortcuts = menuGroup.Items
                        .OfType<ShortcutViewModel>();

                foreach(var shortcut in shortcuts)
                {
                    // The returned tasks are not awaited, so this method returns before icons and
                    // labels are updated.
                    shortcut.UpdateState(_shortcutManager);
                }
            }
        }
    }
}
