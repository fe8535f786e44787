/*
 * Shows a two-button what's-new dialog and reports the user's choice through OnCompletion: false
 * for the decline button, true for the accept button. Execute only starts the static
 * DialogViewModel.ShowDialog and returns; the result arrives later from the button commands.
 * Choices made with no subscriber are dropped.
 */
using System;
using Gandalf.ViewModels.Common;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Gandalf.Classes;
using Gandalf.Managers.StartupManager.Rules;

namespace Gandalf.ViewModels
{
    public class WhatsNewDialog : MvxViewModel, IRuleShowDialog<bool>, IRuleCompletion<bool>
    {
        public void Execute()
        {
            DialogButtonViewModel cancelbutton = DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("NudgingIntroNoThanksButton"), new MvxCommand(OnBoardingNoThanks), true);
            DialogButtonViewModel okbutton = DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("NudgingIntro1YesButton"), new MvxCommand(OnBoardingYesPlease), true);
            DialogViewModel.ShowDialog(
                new StringsIds("WhatsNewDialogHeader"),
                new StringsIds("WhatsNewDialogBody"),
                new DialogButtonViewModel[] { cancelbutton, okbutton},
                UITestIDs.DialogBoxAppWhatsNew);
        }

        public event EventHandler<bool> OnCompletion;

        private void OnBoardingNoThanks()
        {
            OnCompletion?.Invoke(this, false);
        }

        private void OnBoardingYesPlease()
        {
            OnCompletion?.Invoke(this, true);
        }
    }
}
