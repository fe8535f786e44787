/*
 * Shows a yes/no dialog and lets callers await the answer: ShowDialogWait creates a completion
 * source, hands it to the two button commands and returns its task, which completes with the
 * answer of the first button tapped.
 */
using Gandalf.Classes;
using Gandalf.ViewModels;
using MvvmCross.Commands;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Gandalf.Accessory.Dialogs
{
    public class ShowYesNoDialog
    {
        public ShowYesNoDialog() 
        {
        }
        public Task<Answer> ShowDialogWait(StringsIds title, StringsIds body)
        {
            var taskCompletionSource = new TaskCompletionSource<Answer>();
            PresentDialog(title, body, taskCompletionSource);
            return taskCompletionSource.Task;
        }

        private void PresentDialog(StringsIds title, StringsIds body, TaskCompletionSource<Answer> taskCompletionSource)
        {
            var buttonViewModel1 = DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("DroidPairButtonYes"), new MvxCommand(() =>
            {
                // TrySetResult ignores a second call, so a second tap before the dialog closes
                // has no effect.
                taskCompletionSource.TrySetResult(Answer.Yes);
            }));

            var buttonViewModel2 = DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("DroidPairButtonNo"), new MvxCommand(() =>
            {
                taskCompletionSource.TrySetResult(Answer.No);
            }));

            // The No button is listed before Yes, which sets their order as passed to the dialog.
            var buttons = new List<DialogButtonViewModel>
            {
                buttonViewModel2,
                buttonViewModel1
            };

            // Only the two button commands complete the source, so the returned task stays pending
            // until one of them runs.
            DialogViewModel.ShowDialog(title, body, buttons);
        }

        public enum Answer
        {
            Yes,
            No,
        }
    }

}
