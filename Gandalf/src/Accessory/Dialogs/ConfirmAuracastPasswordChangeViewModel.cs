/*
 * Asks the user to confirm saving a broadcast password and reports the answer through
 * GetLastNavigationResult: true for save, false for cancel. Each button first requests the close
 * without awaiting it, and then completes the task.
 */
using Gandalf.Accessory.Base;
using Gandalf.ViewModels.Base;
using CyveZo.App.Accessory.Device;
using Gandalf.Accessory.Settings.Page.Base;
using MvvmCross.Navigation;
using System.Threading.Tasks;
using Gandalf.Classes;

namespace Gandalf.Accessory.Dialogs
{
    public class ConfirmAuracastPasswordChangeViewModel : BaseAccessoryDialogViewModel<AccessorySettingsFlowParameter>, IDialogNavigationResultViewModel
    {
        public ConfirmAuracastPasswordChangeViewModel(IMvxNavigationService navigationService) : base(navigationService)
        {

        }

        public TaskCompletionSource<bool> CloseCompletionSource { get; private set; }

        public override async Task Initialize()
        {
            await base.Initialize();

            // The source is created in Initialize, so GetLastNavigationResult returns a task only
            // after Initialize has run, and each showing gets its own result.
            CloseCompletionSource = new TaskCompletionSource<bool>();

            Title.Text = new StringsIds("ACCPopupSavePassword");
            Message.Text = new StringsIds("ACCPopupSavePasswordBody");

            PrimaryAction.Label.Text = new StringsIds("FavoriteDetailsButtonSave");

            SecondaryActionVisible = true;
            SecondaryAction.Label.Text = new StringsIds("CompatibilityButtonCancel");
        }

        protected override Task DoPrimaryCommand()
        {
            CloseCommand();
            // TrySetResult keeps only the first answer, so a later tap of either button does not
            // change the result.
            CloseCompletionSource?.TrySetResult(true);
            return Task.CompletedTask;
        }

        protected override Task DoSecondaryCommand()
        {
            CloseCommand();
            CloseCompletionSource?.TrySetResult(false);
            return Task.CompletedTask;
        }

        private Task CloseCommand()
        {
            return NavigationService.Close(this);
        }

        public Task<bool> GetLastNavigationResult()
        {
            return CloseCompletionSource.Task;
        }
    }
}
