/*
 * Central context of the consent state machine. It owns the checkbox info, a step iterator built
 * over it, the shared dialog view model and one instance of each state, and it forwards step
 * submissions to whichever state is current. States switch through ChangeState, which enters the
 * new state and raises Change so the page can refresh. Exit sets the signal, raises WillExit and
 * lets the current state exit. The iterator is created before the states because the
 * InStepProgress constructor already moves it to the first step.
 */
using CyveZo.App.Messages;
using CyveZo.App.Model;
using CyveZo.App.Persistence;
using CyveZo.App.Tracking;
using CyveZo.XPlatform.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Gandalf.Classes;
using Gandalf.Consent.Proxy;
using Gandalf.Consent.ViewModels;
using Gandalf.ViewModels;
using CyveZo.App.Model.Consent;

namespace Gandalf.Consent.States
{
    public class ConsentContext : IConsentContext
    {
        /// <summary>
        /// Each state is created once and reused, so transitions switch between these same
        /// instances.
        /// </summary>
        public readonly ConsentState InStepProgress;
        public readonly ConsentState Completed;
        public readonly ConsentState Done;
        public readonly ConsentState Failed;
        public readonly ConsentState Retry;

        private readonly ConsentInfo _consentInfo;
        private readonly IStateIterator _stateIterator;

        private ConsentState _consentState;

        private ConsentDialogViewModel _dialog;
        private bool isConsentDialogOpen;

        public ConsentContext(ConsentInfo consentInfo)
        {
            _consentInfo = consentInfo;
            _stateIterator = new StateIterator(this);
            _dialog = new ConsentDialogViewModel();

            InStepProgress = new InStepProgress(this);
            Completed = new Completed(this);
            Done = new Done(this);
            Failed = new FailedState(this);
            Retry = new RetryState(this);
            // The first state is set directly rather than through ChangeState, so its Enter does
            // not run and no Change event fires here.
            _consentState = InStepProgress;
        }

        public ConsentCheckboxInfo CurrentStep { get; set; }

        public ConsentInfo ConsentInfo { get => _consentInfo; }

        public IStateIterator Iterator { get => _stateIterator; }

        public IConsentState ConsentState { get => _consentState; }

        public ConsentResult ConsentResult { get; set; }

        public event EventHandler<IConsentState> Change;

        public void SubmitStatusForCurrentStep
            (ConsentStepState state)
        {
            _consentState.StepState(state);
        }

        public void SetCurrentStep(ConsentCheckboxInfo newStep)
        {
            CurrentStep = newStep;
        }

        /// <summary>
        /// Looks up the current step's position in the checkbox list and returns the key one
        /// position lower in the iterator's step dictionary; at index 0 it returns the current step
        /// itself. If the current step is not in the list, IndexOf gives -1, and
        /// ElementAtOrDefault(-2) yields a default pair whose key is null.
        /// </summary>
        public ConsentCheckboxInfo PreviousStep
        {
            get
            {
                int oldIndex = GetIndex(CurrentStep);
                if (oldIndex == 0)
                {
                    return CurrentStep;
                }
                else
                {
                    return Iterator.ConsentSteps.ElementAtOrDefault(oldIndex - 1).Key;
                }
            }
        }

        /// <summary>
        /// The field is set before Enter runs, so a state can call ChangeState again from its own
        /// Enter; listeners get Change only after Enter has returned.
        /// </summary>
        public void ChangeState(ConsentState state)
        {
            _consentState = state;
            _consentState.Enter();
            Change?.Invoke(this, state);
        }

        public void Exit()
        {
            consentCloudHasResponseSignal.Set();
            WillExit?.Invoke(this, new EventArgs());
            _consentState.Exit();
        }

        private int GetIndex(ConsentCheckboxInfo item)
        {
            return _consentInfo.Checkboxes.IndexOf(item);
        }

        /// <summary>
        /// The first call shows a new progress dialog and keeps the returned view model as the
        /// shared dialog. Later calls reuse that dialog and rebuild it with the please-wait texts.
        /// </summary>
        public void ShowConsentProgressDialog()
        {
            var okModel = new List<DialogButtonViewModel> {
                        DialogViewModelInitArguments.CreateDefaultButton(
                                                new StringsIds("ConsentPopupButtonOK"),
                                                null, true)
                    };


            if (!isConsentDialogOpen)
            {
                isConsentDialogOpen = true;
                _dialog = _dialog.ShowProgressDialog(
                    new StringsIds("ConsentPopupTitlePleaseWait"),
                    new StringsIds("ConsentPopupBodyPleaseWait"), okModel, UITestIDs.DialogBoxConsent);
            }

            else
            {
                _dialog.BuildSuccesResponse(new StringsIds("ConsentPopupTitlePleaseWait"),
                   new StringsIds("ConsentPopupBodyPleaseWait"), okModel, null, true);
            }
        }

        public ConsentDialogViewModel ConsentDialog => _dialog;

        public event EventHandler WillExit;

        private AutoResetEvent consentCloudHasResponseSignal = new AutoResetEvent(false);
    }
}
