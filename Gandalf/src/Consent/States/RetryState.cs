/*
 * Saves the consent again as soon as it is entered, behind the progress dialog. It stores the
 * result, then returns to Failed on a failure result or moves to Done otherwise.
 */
using CyveZo.XPlatform.Common;
using System;
using CyveZo.App.Model;
using CyveZo.App.Model.Consent;

namespace Gandalf.Consent.States
{
    public class RetryState : ConsentState
    {
        public RetryState(ConsentContext consentContext) :
            base(consentContext)
        { }

        public override void Exit()
        {
        }

        /// <summary>
        /// Unlike Completed, there is no minimum wait and no success dialog; Done is set directly.
        /// </summary>
        public async override void Enter()
        {
            _consentContext.ShowConsentProgressDialog();
            var response = CreateConsentResponse();

            HandleConsentResult(await _consentManager.PersistUserConsent(response));
        }

        private void HandleConsentResult(ConsentResult result)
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
                    _consentContext.ChangeState(_consentContext.Done);
                    break;
            }
        }
    }
}
