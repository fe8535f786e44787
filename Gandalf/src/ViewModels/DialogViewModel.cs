/*
 * Shows modal dialogs through MvvmCross navigation, passing their settings across in a Guid-keyed
 * store. A static ShowDialog overload creates DialogViewModelInitArguments under a new Guid, fills
 * them and navigates with that id. Prepare receives the id, and Initialize fetches and removes the
 * arguments, copies them into bindable properties and wraps each close button's command so it
 * closes the dialog and then calls the completion handler. The last initialized dialog is held in
 * a static field so the static Close can dismiss it. A DialogViewModelStateManager singleton must
 * be registered for either side to work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gandalf.Consent;
using Gandalf.Consent.ViewModels;
using Gandalf.Classes;
using Gandalf.ViewModels.Common;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using NGResources;
using CyveZo.App.Common.Firework;
using CyveZo.App.Common.Logging;
using CyveZo.App.Tracking;

namespace Gandalf.ViewModels
{
    public class DialogViewModel : MvxViewModel<Guid>
    {
        /// <summary>
        /// Resolved from the IoC container on each access rather than stored, so the static show
        /// and close methods can use it without an instance.
        /// </summary>
        private static IMvxNavigationService NavigationService
        {
            get { return Mvx.IoCProvider.Resolve<IMvxNavigationService>(); }
        }

        private static CyveZo.App.Common.Logging.ILogger Logger => LogProvider.LogManager.GetLogger<DialogViewModel>();

        public const float TopYOffset = 130;
        public const float BottomYOffset = 296;

        private float? _yOffset;
        private DialogPlacement? _dialogPlacementValue;
        private List<DialogButtonViewModel> _buttons;
        private bool _displayCloseIcon;
        private LabelViewModel _titleViewModel;
        private LabelViewModel _messageViewModel;
        private PelnoDor _backgroundColor;
        private float _cornerRadius;
        private bool _showCheckbox;
        private LabelViewModel _checkboxLabel;
        private bool _isChecked;
        private GNOrientation _orientation;
        private string _dialoguitestid;
        private IconViewModel _image;
        /// <summary>
        /// The dialog most recently initialized; the static Close uses it and a close button clears
        /// it. A second dialog that initializes while one is open replaces it, so Close then
        /// reaches only the newer one.
        /// </summary>
        private static DialogViewModel _currentContext;
        private bool _addBackground;
        /// <summary>
        /// Key set by Prepare and used by Initialize to fetch this dialog's arguments from the
        /// state manager.
        /// </summary>
        private Guid _argumentsId;
        /// <summary>
        /// Initialize overwrites this with the arguments' AndroidDismiss, whose own default is
        /// false.
        /// </summary>
        private bool _androidDismiss = true;

        public DialogViewModel()
        {
        }

        public float? YOffset
        {
            get { return _yOffset; }
            set
            {
                _yOffset = value;
                RaisePropertyChanged("YOffset");
            }
        }

        public DialogPlacement? DialogPlacementValue
        {
            get { return _dialogPlacementValue; }
            set
            {
                _dialogPlacementValue = value;
                RaisePropertyChanged("DialogPlacementValue");
            }
        }

        public List<DialogButtonViewModel> Buttons
        {
            get { return _buttons; }
            set
            {
                _buttons = value;
                RaisePropertyChanged("Buttons");
            }
        }

        public bool DisplayCloseIcon
        {
            get { return _displayCloseIcon; }
            set
            {
                _displayCloseIcon = value;
                RaisePropertyChanged("DisplayCloseIcon");
            }
        }


        public LabelViewModel TitleViewModel
        {
            get { return _titleViewModel; }
            set
            {
                _titleViewModel = value;
                RaisePropertyChanged("TitleViewModel");
            }
        }

        public LabelViewModel MessageViewModel
        {
            get { return _messageViewModel; }
            set
            {
                _messageViewModel = value;
                RaisePropertyChanged("MessageViewModel");
            }
        }

        public PelnoDor BackgroundColor
        {
            get { return _backgroundColor; }
            set
            {
                _backgroundColor = value;
                RaisePropertyChanged("BackgroundColor");
            }
        }

        public float CornerRadius
        {
            get { return _cornerRadius; }
            set
            {
                _cornerRadius = value;
                RaisePropertyChanged("CornerRadius");
            }
        }

        public bool ShowCheckbox
        {
            get { return _showCheckbox; }
            set { SetProperty(ref _showCheckbox, value); }
        }

        public LabelViewModel CheckboxLabel
        {
            get { return _checkboxLabel; }
            set { SetProperty(ref _checkboxLabel, value); }
        }

        public bool IsChecked
        {
            get { return _isChecked; }
            set { SetProperty(ref _isChecked, value); }
        }

        public bool AndroidDismiss
        {
            get { return _androidDismiss; }
            set { SetProperty(ref _androidDismiss, value); }
        }

        public bool AddBackground
        {
            get { return _addBackground; }
            set { SetProperty(ref _addBackground, value); }
        }

        public GNOrientation Orientation
        {
            get { return _orientation; }
            set { SetProperty(ref _orientation, value); }
        }

        public string DialogUITestID
        {
            get { return _dialoguitestid; }
            set { SetProperty(ref _dialoguitestid, value); }
        }

        public IconViewModel Icon
        {
            get { return _image; }
            set { SetProperty(ref _image, value); }
        }

        /// <summary>
        /// Copied from the arguments' CompletionHandler; invoked with this dialog after a close
        /// button has closed it.
        /// </summary>
        [JsonIgnore]
        public Action<DialogViewModel> FinishedHandler { get; set; }

        /// <summary>
        /// MvvmCross calls Prepare with the navigation parameter before Initialize, so the id is in
        /// place when the arguments are looked up.
        /// </summary>
        public override void Prepare(Guid parameter)
        {
            _argumentsId = parameter;
        }

        public override System.Threading.Tasks.Task Initialize()
        {
            try
            {
                var stateManager = Mvx.IoCProvider.GetSingleton<DialogViewModelStateManager>();

                // An id with no stored arguments, such as one navigated to without
                // CreateAndRegisterArguments, falls back to an empty title and message with the
                // single default OK close button.
                if (!stateManager.TryGetItem(_argumentsId, out var args))
                {
                    args = new DialogViewModelInitArguments();
                    args.FillDefaultArguments(new StringsIds(), new StringsIds(), false);
                }
                else
                {
                    // Removing the entry after reading means each id is consumed once; navigating
                    // with the same id again lands in the fallback branch above.
                    stateManager.Remove(_argumentsId);
                }

                Buttons = args.Buttons;
                DisplayCloseIcon = args.DisplayCloseIcon;
                YOffset = args.YOffset;
                DialogPlacementValue = args.DialogPlacementValue;
                TitleViewModel = args.TitleViewModel;
                MessageViewModel = args.MessageViewModel;
                BackgroundColor = args.BackgroundColor;
                CornerRadius = args.CornerRadius;
                ShowCheckbox = args.ShowCheckbox;
                IsChecked = args.IsChecked;
                CheckboxLabel = args.CheckboxLabel;
                FinishedHandler = args.CompletionHandler;
                AndroidDismiss = args.AndroidDismiss;
                Orientation = args.Orientation;
                DialogUITestID = args.DialogUITestID;
                Icon = args.Image;
                AddBackground = args.AddBackground;

                _currentContext = this;

                // Only buttons flagged IsCloseButton are wrapped; other buttons keep their own
                // command and neither close the dialog nor invoke FinishedHandler.
                foreach (var btn in Buttons.Where(x => x.IsCloseButton == true))
                {
                    // The original command is captured before Click is replaced so the wrapper can
                    // still run it; a null command is skipped by the null-conditional call.
                    var cmd = btn.Click;
                    btn.Click = new MvxCommand(async () =>
                    {
                        // The dialog is closed first, then the tracked context is cleared, then
                        // the caller's command runs and the completion handler comes last, so
                        // handlers run after the dialog has closed.
                        await NavigationService.Close(this);
                        _currentContext = null;
                        cmd?.Execute();

                        Logger.Trace("Closing dialog with hash {0}", this.GetHashCode());

                        FinishedHandler?.Invoke(this);
                    });
                }
            }
            catch (Exception ex)
            {
                // Any failure in the lookup or the copying is rethrown with the original as inner
                // exception and a message pointing at the state manager registration and the id.
                throw new Exception($"Failed to init the DialogViewModel. Make sure you have registered a DialogViewModelStateManager singleton (e.g. in Setup.cs call Mvx.RegisterSingleton (() => new DialogViewModelStateManager ())). Also, if you have registered init arguments by id, make sure it is the same id you use in your ShowViewModel call.", ex);
            }

            return base.Initialize();
        }

        /// <summary>
        /// Explcity close DialogViewModel if its open
        /// </summary>
        /// <returns>True is dailog was active. False is there was no active dialog</returns>
        public static bool Close()
        {
            if (_currentContext == null)
            {
                return false;
            }

            // The close is started without awaiting its task, so Close returns before navigation
            // finishes; FinishedHandler is not invoked on this path.
            NavigationService.Close(_currentContext);
            _currentContext = null;

            return true;
        }

        /// <summary>
        /// Each call makes a fresh Guid and asks the singleton state manager to start an arguments
        /// object for it; ShowDialog navigates with that object's Id so Initialize can find it.
        /// </summary>
        public static DialogViewModelInitArguments CreateAndRegisterArguments()
        {
            var state = Mvx.IoCProvider.GetSingleton<DialogViewModelStateManager>();
            return state.StartNew(Guid.NewGuid());
        }

        /// <summary>
        /// Shows a dialog with the default single OK close button. As async void it cannot be
        /// awaited, so the caller learns that the dialog ended only through completionHandler.
        /// </summary>
        public static async void ShowDialog(StringsIds title, StringsIds message, float yOffset = float.NaN,
            DialogPlacement dPlacement = DialogPlacement.NotSet, StringsIds checkboxText = null,
            bool isChecked = false, Action<DialogViewModel> completionHandler = null, bool androidDismiss = true,
            IconViewModel image = null, GNOrientation orientation = GNOrientation.Horizontal,
            string uitestid = null, bool addBackground = false)
        {
            var args = CreateAndRegisterArguments();
            // FillDefaultArguments runs before the other settings because it replaces the button
            // list and resets colour and corner radius.
            args.FillDefaultArguments(title, message);
            args.CompletionHandler = completionHandler;
            args.AndroidDismiss = androidDismiss;
            args.Orientation = orientation;
            args.DialogUITestID = uitestid;
            args.Image = image;
            args.AddBackground = addBackground;

            // NaN and NotSet mean the caller gave no value, so YOffset and DialogPlacementValue
            // stay null; for example yOffset 130 sets YOffset to 130, while NaN leaves it null.
            if (!float.IsNaN(yOffset))
            {
                args.YOffset = yOffset;
            }

            if (dPlacement != DialogPlacement.NotSet)
            {
                args.DialogPlacementValue = dPlacement;
            }

            SetupCheckbox(checkboxText, isChecked, args);
            await NavigationService.Navigate<DialogViewModel, Guid>(args.Id);
        }

        /// <summary>
        /// A checkbox appears only for a non-null label with non-empty Text; otherwise ShowCheckbox
        /// stays false and isChecked is ignored.
        /// </summary>
        private static void SetupCheckbox(StringsIds checkboxText, bool isChecked, DialogViewModelInitArguments args)
        {
            if (checkboxText != null && !String.IsNullOrEmpty(checkboxText.Text))
            {
                args.ShowCheckbox = true;
                args.CheckboxLabel = DialogViewModelInitArguments.CreateDefaultCheckboxLabel(checkboxText);
                args.IsChecked = isChecked;
            }
        }

        /// <summary>
        /// Custom-button overload: the given buttons are appended to the empty list from the
        /// arguments' initializer, so no default OK button is added and an empty sequence gives a
        /// dialog with no buttons. Colour and corner radius come from the property initializers,
        /// and useBoldTitle picks the bold header style.
        /// </summary>
        public static async void ShowDialog(StringsIds title,
                                            StringsIds message,
                                            IEnumerable<DialogButtonViewModel> buttons,
                                            float yOffset = float.NaN,
                                            DialogPlacement dPlacement = DialogPlacement.NotSet,
                                            StringsIds checkboxText = null,
                                            bool isChecked = false,
                                            Action<DialogViewModel> completionHandler = null,
                                            bool androidDismiss = true,
                                            GNOrientation orientation = GNOrientation.Horizontal,
                                            string uitestid = null,
                                            IconViewModel image = null,
                                            bool addBackground = false,
                                            bool useBoldTitle = false)
        {
            // Rejecting null before any arguments are registered keeps a half-filled entry out of
            // the state manager.
            if (buttons == null)
            {
                throw new ArgumentNullException("buttons");
            }

            var args = CreateAndRegisterArguments();

            args.TitleViewModel = useBoldTitle ? DialogViewModelInitArguments.CreateBoldTitleViewModel(title) : DialogViewModelInitArguments.CreateDefaultTitleViewModel(title);
            args.MessageViewModel = DialogViewModelInitArguments.CreateDefaultMessageViewModel(message);
            args.Buttons.AddRange(buttons);
            args.CompletionHandler = completionHandler;
            args.AndroidDismiss = androidDismiss;
            args.Orientation = orientation;
            args.DialogUITestID = uitestid;
            args.Image = image;
            args.AddBackground = addBackground;

            if (!float.IsNaN(yOffset))
            {
                args.YOffset = yOffset;
            }

            if (dPlacement != DialogPlacement.NotSet)
            {
                args.DialogPlacementValue = dPlacement;
            }

            SetupCheckbox(checkboxText, isChecked, args);
            await NavigationService.Navigate<DialogViewModel, Guid>(args.Id);
        }

        /// <summary>
        /// Overload for a caller that names the UI test id. AndroidDismiss stays false here, unlike
        /// the true default of the other overloads, and Orientation stays at the enum default.
        /// </summary>
        public static async void ShowDialog(StringsIds title, StringsIds message, IEnumerable<DialogButtonViewModel> buttons, string uitestid)
        {
            if (buttons == null)
            {
                throw new ArgumentNullException("buttons");
            }

            // Only title, message, buttons and test id are set; there is no completion handler,
            // checkbox, offset or placement, so FinishedHandler stays null.
            var args = CreateAndRegisterArguments();

            args.TitleViewModel = DialogViewModelInitArguments.CreateDefaultTitleViewModel(title);
            args.MessageViewModel = DialogViewModelInitArguments.CreateDefaultMessageViewModel(message);
            args.Buttons.AddRange(buttons);
            args.DialogUITestID = uitestid;

            await NavigationService.Navigate<DialogViewModel, Guid>(args.Id);
        }

        /// <summary>
        /// Navigates to ConsentDialogViewModel rather than this type, using the given id as is; no
        /// arguments are created or registered here.
        /// </summary>
        protected static async void ShowProgessDialog(Guid id)
        {
            await NavigationService.Navigate<ConsentDialogViewModel, Guid>(id);
        }
    }

    /// <summary>
    /// Settings handed from a ShowDialog call to DialogViewModel.Initialize through the state
    /// manager under Id; Initialize copies each property except Id onto the dialog.
    /// </summary>
    public class DialogViewModelInitArguments : INavigationStateManagerItem<Guid>
    {
        public Guid Id { get; set; }

        public float? YOffset { get; set; }

        public DialogPlacement? DialogPlacementValue { get; set; }

        /// <summary>
        /// Starts as an empty list so the custom-button overloads can AddRange into it directly.
        /// </summary>
        public List<DialogButtonViewModel> Buttons { get; set; } = new List<DialogButtonViewModel> ();

        public bool DisplayCloseIcon { get; set; }

        public LabelViewModel TitleViewModel { get; set; }

        public LabelViewModel MessageViewModel { get; set; }

        public PelnoDor BackgroundColor { get; set; } = CreateDefaultBackgroundColor();

        public float CornerRadius { get; set; } = DefaultCornerRadius;

        public bool ShowCheckbox { get; set; }

        public LabelViewModel CheckboxLabel { get; set; }

        public bool IsChecked { get; set; }

        public Action<DialogViewModel> CompletionHandler { get; set; }

        /// <summary>
        /// Defaults to false here; the ShowDialog overloads with an androidDismiss parameter pass
        /// true unless told otherwise.
        /// </summary>
        public bool AndroidDismiss { get; set; }

        public GNOrientation Orientation { get; set; }

        public string DialogUITestID { get; set; }

        public IconViewModel Image { get; set; }

        public bool AddBackground { get; set; }

        private const float DefaultCornerRadius = 3;

        /// <summary>
        /// Replaces Buttons with a new single-button list, so anything added before the call is
        /// lost; also resets background colour and corner radius to their defaults.
        /// </summary>
        public void FillDefaultArguments(StringsIds title, StringsIds message, bool displayCloseIcon = false)
        {
            this.Buttons = CreateDefaultButtons();
            this.TitleViewModel = CreateDefaultTitleViewModel(title);
            this.MessageViewModel = CreateDefaultMessageViewModel(message);
            this.DisplayCloseIcon = displayCloseIcon;
            this.BackgroundColor = CreateDefaultBackgroundColor();
            this.CornerRadius = DefaultCornerRadius;
        }

        /// <summary>
        /// The button closes the dialog by default; a null cmd is allowed because the close wrapper
        /// runs the original command only when present.
        /// </summary>
        public static DialogButtonViewModel CreateDefaultButton(StringsIds text, IMvxCommand cmd = null, bool isCloseButton = true)
        {
            var button = new DialogButtonViewModel()
            {
                Label = new LabelViewModel()
                { 
                    Text = text,
                    FontStyle = SharedThemeManager.LightTheme.FontStyles.Button2
                },
                Click = cmd,
                IsCloseButton = isCloseButton,
            };

            return button;
        }

        public static DialogButtonViewModel CreateBoldButton(StringsIds text, IMvxCommand cmd = null, bool isCloseButton = true)
        {
            var button = CreateDefaultButton(text, cmd, isCloseButton);
            var fontStyle = SharedThemeManager.LightTheme.FontStyles.Button2;
            fontStyle.Weight = "Bold";
            button.Label.FontStyle = fontStyle;

            return button;
        }

        public static LabelViewModel CreateDefaultTitleViewModel(StringsIds title)
        {
            // A null title is allowed: UITestID and Text are then both null.
            return new LabelViewModel { UITestID = title?.UITestID, Text = title, FontStyle = SharedThemeManager.LightTheme.FontStyles.HeaderCenter };
        }
        public static LabelViewModel CreateBoldTitleViewModel(StringsIds title)
        {
            var fontStyle = SharedThemeManager.LightTheme.FontStyles.HeaderCenter;
            fontStyle.Weight = "Bold";

            return new LabelViewModel { UITestID = title?.UITestID, Text = title, FontStyle = fontStyle };
        }

        public static LabelViewModel CreateDefaultMessageViewModel(StringsIds message)
        {
            return new LabelViewModel { UITestID = message?.UITestID, Text = message, FontStyle = SharedThemeManager.LightTheme.FontStyles.CaptionCentered };
        }

        public static LabelViewModel CreateDefaultCheckboxLabel(StringsIds text)
        {
            return new LabelViewModel { Text = text, FontStyle = SharedThemeManager.LightTheme.FontStyles.CaptionLeft };
        }

        private static List<DialogButtonViewModel> CreateDefaultButtons()
        {
            // A single close button with a no-op command, so tapping it only closes the dialog and
            // runs the completion handler.
            return new List<DialogButtonViewModel> { CreateDefaultButton(text: new StringsIds("ConsentPopupButtonOK"), cmd: new MvxCommand(() => { }), isCloseButton: true) };
        }

        private static PelnoDor CreateDefaultBackgroundColor()
        {
            return SharedThemeManager.LightTheme.BackgroundDialog;
        }
    }
}
