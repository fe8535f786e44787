/*
 * Final state of the consent flow, which saves the answers. When a step status arrives it records
 * it, shows the please-wait dialog and sends the built consent response to the consent manager. It
 * keeps that dialog up for at least three seconds before it reacts. A result of Unknown,
 * UnknownGeneralError or NetworkError switches the context to the Failed state. Any other result
 * shows a thank-you dialog whose close handler moves to Done and exits the context.
 */
using Gandalf.Classes;
using Gandalf.ViewModels;
using CyveZo.App.Messages;
using CyveZo.App.Model;
using CyveZo.App.Persistence;
using CyveZo.App.Tracking;
using CyveZo.XPlatform.Common;
using System;
using System.Threading.Tasks;
using CyveZo.App.Model.Consent;

namespace Gandalf.Consent.States
{
    public class Completed : ConsentState
    {
        /// <summary>
        /// Wall-clock end of the minimum display time, set by TimerStart;
        /// WaitUntilIntervalElapsedAsync waits only for whatever part of it is left.
        /// </summary>
        private DateTime _timerEndTime;
        public Completed(ConsentContext consentContext) : base(consentContext)
        {
        }

        public async override void StepState(ConsentStepState state)
        {
            _consentContext.Iterator.MoveNext(state);
            _consentContext.ShowConsentProgressDialog();
            // The timer starts before the save, so the request time counts toward the three
            // seconds. A save taking 1200 ms waits about 1800 ms more; one taking 4000 ms waits no
            // longer.
            TimerStart(3000);
            var response = CreateConsentResponse();

            var result = await _consentManager.PersistUserConsent(response);

            await WaitUntilIntervalElapsedAsync();

            HandleConsentResult(result, response);
        }

        /// <summary>
        /// The result is stored on the context before any state change, because FailedState.Enter
        /// reads it from there to pick its texts.
        /// </summary>
        private void HandleConsentResult(ConsentResult result, ConsentResponse response)
        {
            _consentContext.ConsentResult = result;
            switch (result)
            {
                case ConsentResult.Unknown:
                case ConsentResult.UnknownGeneralError:
                case ConsentResult.NetworkError:
                    _consentContext.ChangeState(_consentContext.Failed);
                    return;

                default:
                    ShowConsentSuccessResultDialog(response);
                    break;
            }
        }

        private void ShowConsentSuccessResultDialog(ConsentResponse response)
        {
            var dlgMessage = response.CompletedTitleAndMessage();
            
            var acceptBtn = new System.Collections.Generic.List<DialogButtonViewModel> {
                        DialogViewModelInitArguments.CreateDefaultButton(
                                                new StringsIds("ConsentPopupButtonOK"),
                                                null,  true)
                    };

            Action<DialogViewModel> close = dlg =>
            {
                _consentContext.ChangeState(_consentContext.Done);
                _consentContext.Exit();
            };

            _consentContext.ConsentDialog.BuildSuccesResponse(dlgMessage.Item1, dlgMessage.Item2, acceptBtn, close);
        }

        private void TimerStart(double interval)
        {
            _timerEndTime = DateTime.Now.AddMilliseconds(interval);
        }

        private async Task WaitUntilIntervalElapsedAsync()
        {
            TimeSpan remainingTime = _timerEndTime - DateTime.Now;

            if (remainingTime.TotalMilliseconds > 0)
            {
                await Task.Delay((int)remainingTime.TotalMilliseconds);
            }
        }
    }
}
