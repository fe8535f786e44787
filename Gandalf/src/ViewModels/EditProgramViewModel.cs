/*
 * Lets the user rename one program, looked up by its index, and commit the name to the current
 * hearing system. Prepare loads the program from the program manager and hands it to the base
 * class, which keeps both Model and OriginalModel. Each accepted name edit re-evaluates
 * SaveCommand, whose CanExecute runs IsValid and HasChanges, so validation also updates
 * ErrorLabel. Save trims the name, writes it to the device, runs the base save, raises
 * SaveComplete and tracks the edit; Cancel closes the view and tracks a cancel.
 */
using System;
using System.Linq;
using CyveZo.App.Model;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Factories;
using MvvmCross.Commands;
using CyveZo.App.Common.Extensions;
using CyveZo.App.Tracking.Gandalf.Extensions;
using CyveZo.App.Tracking.Gandalf.Events;
using Gandalf.Managers;
using Gandalf.Classes;
using CyveZo.App.Tracking;

namespace Gandalf.ViewModels
{
    public class EditProgramViewModel : AbstractEditViewModel<ProgramInformation>
    {
        /// <summary>
        /// Taken from the Prepare parameter and used only to look the program up again.
        /// </summary>
        private ushort _programIndex;
        private IProgramManager _programManager;
        private readonly MvvmCross.Navigation.IMvxNavigationService _navigationService;
        private readonly ITracker _tracker;
        /// <summary>
        /// A second source of change next to the name; HasChanges ORs it in, so a shortcut change
        /// alone can enable Save.
        /// </summary>
        private bool _shortcutChanged;

        public HeaderViewModel Header { get; set; }
        public PelnoDor CardViewBackgroundColor { get; } = SharedThemeManager.LightTheme.Background3;

        public PelnoDor PageBackgroundColor { get; private set; }
        public IconViewModel ClearTextIcon { get; set; }


        public EditProgramViewModel(IProgramManager programManager, ITracker tracker, MvvmCross.Navigation.IMvxNavigationService navigationService)
        {
            _programManager = programManager;
            _tracker = tracker;
            _navigationService = navigationService;
            
            // The view is closed before the cancel is tracked, and the tracking still reads Model.
            CancelCommand = new MvxCommand(async () =>
            {
                await _navigationService.Close(this);
                _tracker.ProgramEditEvent().Edited(Model.EnvironmentId, Model.Index, false, ProgramEditAction.Cancel, "N/A", "N/A", "ProgramOverview");
            });

            // CanExecute is computed by IsValid, so every RaiseCanExecuteChanged can also rewrite
            // the error text.
            SaveCommand = new MvxCommand(DoSaveCommand, CanExecuteSaveCommand);

            Header = HeaderViewModelFactory.CreateSaveHeader(new StringsIds("EditProgramHeaderTitle"), ColorStyles.Light, SaveCommand, CancelCommand);

            PageBackgroundColor = SharedThemeManager.LightTheme.Background;

            ClearTextIcon = new IconViewModel
            {
                IconName = "icon_edit_delete_s",
                NormalColor = SharedThemeManager.LightTheme.Element,
            };

            ErrorLabel = new LabelViewModel
            {
                FontStyle = SharedThemeManager.LightTheme.FontStyles.SmartButtonActiveCenter,
                NormalColor = SharedThemeManager.LightTheme.Brand,
            };

            ErrorLabel.NormalColor = SharedThemeManager.LightTheme.Brand;
            ErrorLabel.Text = new StringsIds(null, " ");
        }

        /// <summary>
        /// Only parameter.Index is used. The program is fetched again from the manager, so other
        /// fields of the passed object are ignored.
        /// </summary>
        public override void Prepare(ProgramInformation parameter)
        {
            _programIndex = parameter.Index;

            ProgramInformation programInformation = _programManager.GetProgram((ProgramIndex)_programIndex);

            SetModelOnMvxStart(programInformation);
        }

        public event EventHandler SaveComplete;

        private void OnSaveComplete()
        {
            SaveComplete.Raise(this, EventArgs.Empty);
        }

        public string Name
        {
            get { return Model.NameHi; }
            set
            {
                if (Model.NameHi == value)
                {
                    return;
                }

                // If the stored name is already empty and the new value is blank, the model stays
                // unchanged. The notification is still raised so the binding reads the empty name
                // back, for example when "  " is typed into an empty field.
                if (Model.NameHi == string.Empty && string.IsNullOrWhiteSpace(value))
                {
                    RaisePropertyChanged("Name");
                    return;
                }

                Model.NameHi = value;
                RaisePropertyChanged("Name");

                SaveCommand.RaiseCanExecuteChanged();
            }
        }

        public bool ShortcutChanged
        {
            get { return _shortcutChanged; }
            set
            {
                if (value != _shortcutChanged)
                {
                    _shortcutChanged = value;
                    RaisePropertyChanged("ShortcutChanged");
                    SaveCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public string ImageName
        {
            get { return Model.IconLarge; }
        }

        public PelnoDor ImageColor
        {
            get { return SharedThemeManager.LightTheme.Element; }
        }

        public LabelViewModel ErrorLabel { get; set; }
        public ushort Index => Model.Index;

        public MvxCommand CancelCommand
        {
            get;
            private set;
        }

        public MvxCommand SaveCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Checks run in a fixed order: an unchanged name is valid and clears the error. Leading or
        /// trailing spaces, or a disconnected system, fail without changing the message. After that
        /// come the length checks and the duplicate check.
        /// </summary>
        public bool IsValid()
        {
            if (Name == OriginalModel.NameHi)
            {
                ErrorLabel.Text = new StringsIds();
                return true;
            }

            // Leaves ErrorLabel as it was, so the previous message stays visible.
            if (Name != Name.Trim())
            {
                return false;
            }

            IHearingModel hearingModel = GetHearingModel();
            if(!hearingModel.CurrentHearingSystem.HearingSystemFullyConnected())
            {
                return false;
            }

            // An empty name has 0 text elements, so it gets the too-short message here.
            if (isNameTooShort())
            {
                ErrorLabel.Text = new StringsIds("EditProgramInfoShortNameError");
                return false;
            }

            if (IsNameTooLong())
            {
                ErrorLabel.Text = new StringsIds("EditProgramInfoLongNameError");
                return false;
            }

            if (string.IsNullOrWhiteSpace(Name))
            {
                ErrorLabel.Text = new StringsIds("EditProgramInfoEmptyNameError");
                return false;
            }

            IHearingInstrument hearingInstrument = hearingModel.CurrentHearingSystem.GetConnectedHearingInstrument();
            // Compares the name ordinally and case-insensitively against both the fitted and the
            // streaming programs of the connected instrument. For example, "home" is rejected when
            // a streaming program is named "Home".
            bool result = hearingInstrument.FittedPrograms.Any(x => StringComparer.OrdinalIgnoreCase.Compare(x.Name, Name) == 0) == false &&
                hearingInstrument.StreamingPrograms.Any(x => StringComparer.OrdinalIgnoreCase.Compare(x.Name, Name) == 0) == false;

            if (!result)
            {
                ErrorLabel.Text = new StringsIds("EditProgramInfoSameNameError");
                return result;
            }


            ErrorLabel.Text = new StringsIds();

            return result;
        }

        private bool isNameTooShort()
        {
            // Counts text elements, so a base letter with combining marks counts as one. "ab"
            // gives 2, which is below 3.
            return System.Globalization.StringInfo.ParseCombiningCharacters(Name.Trim()).Count() < 3;
        }

        private bool IsNameTooLong()
        {
            // Counts the untrimmed name. A 14-element name is over the limit of 13.
            return System.Globalization.StringInfo.ParseCombiningCharacters(Name).Count() > 13;
        }

        private bool CanExecuteSaveCommand()
        {
            // Because of the short-circuit, HasChanges is only checked when the name is valid.
            return IsValid() && HasChanges();
        }

        private async void DoSaveCommand()
        {
            // Runs synchronously, so the device write and base save finish before the view closes.
            SaveChanges();
            await _navigationService.Close(this);
        }

        public bool HasChanges()
        {
            return Name != OriginalModel.NameHi || ShortcutChanged;
        }

        public override void SaveChanges()
        {
            IHearingModel hearingModel = GetHearingModel();

            // Trims first so the device and the base save receive the same name.
            Model.NameHi = Model.NameHi.Trim();
            hearingModel.CurrentHearingSystem.SetProgramName(Model.NameHi, (ProgramIndex)Model.Index);

            base.SaveChanges();

            OnSaveComplete();

            _tracker.ProgramEditEvent().Edited(Model.EnvironmentId, Model.Index, false, ProgramEditAction.Save, Model.NameHi, "N/A", "ProgramOverview");
        }

        /// <summary>
        /// Resolved from the MvvmCross IoC container on each call rather than injected.
        /// </summary>
        private static IHearingModel GetHearingModel()
        {
            return MvvmCross.Mvx.IoCProvider.GetSingleton<IHearingModel>();
        }
    }
}
