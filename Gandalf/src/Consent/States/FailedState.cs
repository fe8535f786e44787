/*
 * Error state entered after a failed save. On Enter it shows an error dialog chosen from the
 * result stored on the context. The first time, it offers Cancel and Retry; later times it offers
 * only an OK, which runs the same cancel command. Retry switches the context to the Retry state,
 * which saves again and can come back here. The dialog's close handler closes it and moves the
 * context to Done.
 */
using Gandalf.Classes;
using Gandalf.ViewModels.Common;
using CyveZo.App.Model;
using System.Collections.Generic;
using MvvmCross.Commands;
using Gandalf.ViewModels;
using System;
using CyveZo.App.Model.Consent;

namespace Gandalf.Consent.States
{
    public class FailedState : ConsentState
    {
        public FailedState(ConsentContext consentContext) : base(consentContext)
        {
            // Starts true and is cleared once the first dialog is built. The context reuses this
            // one instance for every failure, so later entries get the second-attempt texts and
            // buttons.
            IsFirstError = true;
            RetryCommand = new MvxCommand(Retry);
            CancelCommand = new MvxCommand(Cancel);
        }

        public override void Enter()
        {
            ShowConsentErrorResultDialog(_consentContext.ConsentResult);
        }

        private MvxCommand RetryCommand { get; set; }
        private MvxCommand CancelCommand { get; set; }
        private bool IsFirstError { get; set; }

        private void SetFirstTimeError()
        {
            IsFirstError = false;
        }

        private void Retry()
        {
            _consentContext.ChangeState(_consentContext.Retry);
        }

        /// <summary>
        /// Both Cancel and the later OK button abort the flow through the consent manager.
        /// </summary>
        private void Cancel()
        {
            _consentManager.AbortConsentFlow();
        }

        private void ShowConsentErrorResultDialog(ConsentResult result)
        {
            var dlgMessage = result.FailedTitleAndMessage(IsFirstError);

            // Texts and buttons are built before SetFirstTimeError runs, so this dialog still
            // matches the current first-error value.
            var errorButtons = FailedStateCommands();
            SetFirstTimeError();

            _consentContext.ConsentDialog.BuildSuccesResponse(dlgMessage.Item1, dlgMessage.Item2, errorButtons, CloseDialogAndSetToDone());
        }

        private Action<DialogViewModel> CloseDialogAndSetToDone()
        {
            return dlg =>
            {
                _consentContext.ConsentDialog.Close();
                _consentContext.ChangeState(_consentContext.Done);
            };
        }

        private List<DialogButtonViewModel> FailedStateCommands()
        {
            List<DialogButtonViewModel> model = new List<DialogButtonViewModel>();

            if (IsFirstError)
            {
                model = new List<DialogButtonViewModel>
                        {
                            DialogViewModelInitArguments.CreateDefaultButton(
                                new StringsIds("ConsentPopupButtonCancel"),
                                CancelCommand, true),
                            DialogViewModelInitArguments.CreateDefaultButton(
                                new StringsIds("ConsentPopupButtonRetry"),
                                RetryCommand)
                        };
            }
            else
            {
                model = new List<DialogButtonViewModel>
                        {
                            DialogViewModelInitArguments.CreateDefaultButton(
                                new StringsIds("ConsentPopupButtonOK"),
                                CancelCommand,  true)
                        };
            }

            return model;
        }

    }
}
