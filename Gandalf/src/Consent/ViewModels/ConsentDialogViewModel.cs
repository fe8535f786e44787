using System.Collections.Generic;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.Presenters.Hints;
using MvvmCross.Commands;
using Gandalf.Classes;
using Gandalf.ViewModels;
using Gandalf.ViewModels.Common;
using System;
using System.Linq;
using System.Linq.Expressions;

namespace Gandalf.Consent.ViewModels
{
    /// <summary>
    /// Consent Custom dialog view model
    /// </summary>
    public class ConsentDialogViewModel : DialogViewModel
    {
        #region Class Variables

        /// <summary>
        /// The navigation service reference.
        /// </summary>
        private readonly IMvxNavigationService _navigationService;
        #endregion Class Variables

        #region FlashProperties

        /// <summary>
        /// The spinner is shown by default until BuildSuccesResponse sets it.
        /// </summary>
        private bool showSpinner = true;

        #endregion FlashProperties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="ConsentDialogViewModel"/> class.
        /// </summary>
        public ConsentDialogViewModel()
            : base()
        {
            _navigationService = Mvx.IoCProvider.Resolve<IMvxNavigationService>();
        }

        #endregion Constructors


        #region Consent Custom dialog properties

        /// <summary>
        /// Gets the spinner icon.
        /// </summary>
        /// <value>The spinner icon.</value>
        public IconViewModel SpinnerIcon
        {
            // A new icon is returned on every read.
            get
            {
                return new IconViewModel
                {
                    IconName = Icons.IconSpinnerMedium,
                    NormalColor = SharedThemeManager.LightTheme.Brand,
                    IsIndeterminate = true
                };
            }
        }

        /// <summary>
        /// Cross Platform compatible method for displaying a Progress Dialog.
        /// </summary>
        /// <returns>An Instance of ConsentDialog</returns>
        /// <param name="title">Title.ViewModel object, containing the text to be displayed.</param>
        /// <param name="message">Message.ViewModel object, containing the message to be displayed.</param>
        /// <param name="buttons">Buttons.</param>
        public ConsentDialogViewModel ShowProgressDialog(StringsIds title, StringsIds message, IEnumerable<DialogButtonViewModel> buttons, string uitestid = null)
        {
            // Returns this instance so callers can later update it with BuildSuccesResponse or
            // close it.
            ProgressDialog(title, message, buttons, uitestid);
            return this;
        }

        /// <summary>
        /// Cross Platform compatible method for displaying a Error message. with proper logo.
        /// Can be used for other custom dialogs too.
        /// </summary>
        /// <param name="title">Title.ViewModel object, containing the text to be displayed.</param>
        /// <param name="message">Message.ViewModel object, containing the message to be displayed.</param>
        /// <param name="buttons">Buttons.</param>
        public void ShowDialogMessage(StringsIds title, StringsIds message, IEnumerable<DialogButtonViewModel> buttons, string uitestid = null)
        {
            ShowDialog(title, message, buttons, uitestid);
        }


        /// <summary>
        /// Create and show a progress dialog
        /// </summary>
        /// <param name="title">The title of the dialog</param>
        /// <param name="message">The message to show</param>
        /// <param name="buttons">Any buttons to display</param>
        private static void ProgressDialog(StringsIds title, StringsIds message, IEnumerable<DialogButtonViewModel> buttons, string uitestid = null)
        {
            // The buttons argument is required, and an empty list is allowed.
            if (buttons == null)
            {
                throw new ArgumentNullException("buttons");
            }
            // The arguments are registered under an id, and the progress dialog is opened by that
            // id.
            var arguments = CreateAndRegisterArguments();
            arguments.TitleViewModel = DialogViewModelInitArguments.CreateDefaultTitleViewModel(title);
            arguments.MessageViewModel = DialogViewModelInitArguments.CreateDefaultMessageViewModel(message);

            arguments.Buttons.AddRange(buttons);
            arguments.DialogUITestID = uitestid;

            ShowProgessDialog(arguments.Id);
        }

        #endregion Cross Platform API Method

        public void BuildSuccesResponse(StringsIds title, StringsIds message, IEnumerable<DialogButtonViewModel> buttons, Action<DialogViewModel> completionHandler, bool showSpinner = false)
        {
            // Turns the open dialog into a result dialog in place. A non-List sequence is copied
            // first.
            ReloadViewProperties(title, message, buttons as List<DialogButtonViewModel> ?? buttons.ToList(), completionHandler);
            ShowSpinner = showSpinner;
            // Asks the presenter to redraw the already-shown dialog with the new properties.
            _navigationService.ChangePresentation(new RefreshViewModelPresentationHint(this));
        }

        public void Close()
        {
            _navigationService.ChangePresentation(new MvvmCross.Presenters.Hints.MvxClosePresentationHint(this));
        }

        private void ReloadViewProperties(StringsIds title, StringsIds message, List<DialogButtonViewModel> buttons, Action<DialogViewModel> completionHandler)
        {
            // Fresh default arguments supply the styling, so no state from the progress dialog
            // carries over.
            DialogViewModelInitArguments dialogViewModelInitArguments = new DialogViewModelInitArguments();
            dialogViewModelInitArguments.FillDefaultArguments(title, message);
            Buttons = buttons;
            DisplayCloseIcon = dialogViewModelInitArguments.DisplayCloseIcon;
            YOffset = dialogViewModelInitArguments.YOffset;
            TitleViewModel = dialogViewModelInitArguments.TitleViewModel;
            MessageViewModel = dialogViewModelInitArguments.MessageViewModel;
            BackgroundColor = dialogViewModelInitArguments.BackgroundColor;
            CornerRadius = dialogViewModelInitArguments.CornerRadius;
            ShowCheckbox = dialogViewModelInitArguments.ShowCheckbox;
            IsChecked = dialogViewModelInitArguments.IsChecked;
            CheckboxLabel = dialogViewModelInitArguments.CheckboxLabel;

            // Must be set before the buttons are wrapped, because the wrappers read
            // FinishedHandler when clicked.
            this.FinishedHandler = completionHandler;
            // Each close button runs its own command, then closes the dialog, then calls the
            // completion handler. Non-close buttons are left as they are.
            foreach (DialogButtonViewModel button in Buttons.Where(x => x.IsCloseButton))
            {
                IMvxCommand cmd = button.Click;
                button.Click = new MvxCommand(async () =>
                {
                    cmd?.Execute();
                    await _navigationService.Close(this);
                    FinishedHandler?.Invoke(this);
                });
            }
        }


        public bool ShowSpinner
        {
            get => showSpinner;
            set
            {
                showSpinner = value;
                RaisePropertyChanged(() => ShowSpinner);
            }
        }
    }
}
