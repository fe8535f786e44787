/*
 * Shows a settings error dialog with retry and cancel buttons and reports the choice through
 * GetLastNavigationResult: true for retry, false for cancel. The rename dialog awaits that task
 * after navigating here and retries on true.
 */
using Gandalf.ViewModels.Base;
using MvvmCross.Navigation;
using System.Threading.Tasks;
using Gandalf.Classes;

namespace Gandalf.Accessory.Dialogs
{
    public class AccessorySettingsErrorDialogViewModel : BaseDialogViewModel, IDialogNavigationResultViewModel
    {
        public AccessorySettingsErrorDialogViewModel(IMvxNavigationService navigationService) : base(navigationService)
        {
        }

        public override async Task Initialize()
        {
            await base.Initialize();
            Title.Text = new StringsIds("ACCPopupNotFoundHeader");
            Message.Text = new StringsIds("ACCPopupWithinRangeBody");

            PrimaryAction.Label.Text = new StringsIds("NoHearingAidsMainButton");

            SecondaryActionVisible = true;
            SecondaryAction.Label.Text = new StringsIds("CompatibilityButtonCancel");

            // A new completion source is made on each Initialize, so the result task belongs to
            // this showing of the dialog.
            CloseCompletionSource = new TaskCompletionSource<bool>();
        }

        public override float CustomBottomMargin => 20;

        protected override Task DoPrimaryCommand()
        {
            // dismiss our dialog and retry
            NavigationService.Close(this);
            // Close is not awaited, so the result is set while the dialog may still be closing.
            CloseCompletionSource?.TrySetResult(true);
            return Task.CompletedTask;
        }

        protected override Task DoSecondaryCommand()
        {
            // dismiss our dialog
            NavigationService.Close(this);
            CloseCompletionSource?.TrySetResult(false);
            return Task.CompletedTask;
        }

        public Task<bool> GetLastNavigationResult()
        {
            return CloseCompletionSource.Task;
        }

        public TaskCompletionSource<bool> CloseCompletionSource { get; set; }
    }
}
