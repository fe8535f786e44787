/*
 * Shows a one-button error dialog whose OK action completes CloseCompletionSource with true and
 * then closes the dialog, so code awaiting that source resumes once the user dismisses it.
 */
using System.Threading.Tasks;
using Gandalf.ViewModels.Base;
using MvvmCross.Navigation;
using Gandalf.Classes;

namespace Gandalf.Accessory.Dialogs
{
    public class AccessoryFirmwareUpdateErrorDialogViewModel : BaseDialogViewModel
    {
        public AccessoryFirmwareUpdateErrorDialogViewModel(IMvxNavigationService navigationService) : base(navigationService)
        {
            CloseCompletionSource = new TaskCompletionSource<object>();
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            Title.Text = new StringsIds("ACCPopupNotFoundHeader");
            Message.Text = new StringsIds("ACCPopupWithinRangeBody");

            PrimaryAction.Label.Text = new StringsIds("ConnectivityButtonOK");
        }

        public override float CustomBottomMargin => 20f;

        public TaskCompletionSource<object> CloseCompletionSource { get; set; }

        protected override Task DoPrimaryCommand()
        {
            // The result is set before the close is requested, so awaiters resume even while the
            // close is still running; TrySetResult keeps the first result on repeated taps.
            CloseCompletionSource.TrySetResult(true);
            return NavigationService.Close(this);
        }
    }
}
