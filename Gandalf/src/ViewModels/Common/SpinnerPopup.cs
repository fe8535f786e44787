/*
 * Wraps showing and closing a spinner popup: it creates one SpinnerPopupViewModel and hands the
 * message and button text to the navigation service as a tuple. Close acts on that same instance,
 * so it must be called on the object that was shown.
 */
using System;
using System.Threading.Tasks;
using Gandalf.Classes;
using MvvmCross.Navigation;

namespace Gandalf.ViewModels.Common
{
    public class SpinnerPopup
    {
        private readonly IMvxNavigationService _navigationService;

        private readonly StringsIds _message;
        private readonly StringsIds _buttonText;
        private readonly SpinnerPopupViewModel _spinnerPopupViewModel;

        public SpinnerPopup(IMvxNavigationService navigationService,
                StringsIds message)
        {
            // A null navigation service throws at once instead of failing later in Show or Close.
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));

            _message = message;
            // With this constructor the button text is an empty StringsIds, not null, so the popup
            // still shows its button.
            _buttonText = new StringsIds();
            _spinnerPopupViewModel = new SpinnerPopupViewModel();
        }

        public SpinnerPopup(
                IMvxNavigationService navigationService,
                StringsIds message,
                StringsIds buttonText)
            : this(navigationService, message)
        {
            // A null buttonText is stored as null, which the popup view model treats as no button;
            // the static Show passes null when none is given.
            _buttonText = buttonText;
        }

        public static async Task<SpinnerPopup> Show(
            IMvxNavigationService navigationService,
            StringsIds message,
            StringsIds buttonText = null)
        {
            var spinner = new SpinnerPopup(navigationService, message, buttonText);
            await spinner.Show();
            return spinner;
        }

        public async Task Show()
        {
            await _navigationService.Navigate(_spinnerPopupViewModel, (_message, _buttonText));
        }

        public async Task Close()
        {
           await _navigationService.Close(_spinnerPopupViewModel);
        }
    }
}
