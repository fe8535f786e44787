/*
 * Handles an expired or updated consent by first asking the user in a dialog whether to renew or
 * update, and only then loading the latest consent and opening the consent launch page. Both the
 * dialog and the page are awaited through auto-reset events, which button commands or the
 * finishing methods set, and each wait runs on a thread-pool thread. Declining the dialog ends the
 * flow with Unknown and updates the manager's notification count without opening the page.
 * UserConsentRegistered and AbortConsentFlow store the outcome in the shared ConsentResponse
 * before they release the page wait.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Gandalf.Consent.States;
using Gandalf.Consent.ViewModels;
using Gandalf.Classes;
using Gandalf.ViewModels;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using CyveZo.App.Common;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;
using CyveZo.App.Model.Consent;
using ConsentState = CyveZo.App.Model.Consent.ConsentState;

namespace Gandalf.Consent
{
    public class ConsentHandlerForExpired : IConsentHandler
    {
        static readonly ILogger logger = LogProvider.LogManager.GetLogger<ConsentHandlerForExpired>();

        private const string DebugPrefix = "#### ConsentHandlerForExpired: ";
        private bool HasRetriedErrorOnce;
        /// <summary>
        /// Kept so that SetConsentResult can build a response from the manager's context when none
        /// exists yet.
        /// </summary>
        private IConsentManager _consentManager;
        private readonly IMvxNavigationService _navigationService;

        private ConsentResponse ConsentResponse { get; set; }

        private AutoResetEvent consentCloudHasResponseSignal = new AutoResetEvent(false);
        /// <summary>
        /// Kept separate from the cloud signal so that the question dialog and the consent page are
        /// each awaited on their own event.
        /// </summary>
        private AutoResetEvent consentDialogResponseSignal = new AutoResetEvent(false);

        public ConsentHandlerForExpired(IMvxNavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        public async Task<ConsentResult> HandleConsentNeededAsync(IConsentManager mgr, ConsentState state)
        {
            _consentManager = mgr;
            // The dialog is awaited before the try block, so a failure while showing it is not
            // handled by the error dialog below.
            var userResponse = await ShowConsentUserDialog(state);
            _consentManager = mgr;
            try
            {
                if (userResponse)
                {
                    var consent = await mgr.GetLatestConsentAsync();
                    mgr.ConsentContextInstance = new ConsentContext(consent);
                    // Reset right before navigating so that a signal left from an earlier flow
                    // cannot end this wait early.
                    consentCloudHasResponseSignal.Reset();

                    var initArguments = new ConsentPageViewModelInitArguments() { State = state };
                    await _navigationService.Navigate<ConsentLaunchViewModel, ConsentPageViewModelInitArguments>(initArguments);

                    await Task.Run(() => { consentCloudHasResponseSignal.WaitOne(); });
                    return ConsentResponse.ConsentResult;
                }
                else
                {
                    // On No thanks a response is built from the manager's context if none exists,
                    // so ConsentResponse is not null when the next line reads it.
                    SetConsentResult(ConsentResult.Unknown);
                    mgr.UpdateNotificationsCount(ConsentResponse.ConsentResult);
                    return ConsentResponse.ConsentResult;
                }
            }
            catch (Exception ex)
            {
                // Closing the error dialog asks the manager to abort the flow; by then this call
                // has already returned Unknown.
                Action<DialogViewModel> onDlgClosed = (dlg) => { mgr.AbortConsentFlow(); };

                DialogViewModel.ShowDialog(new StringsIds("ConsentPopupErrorTitle"),
                    new StringsIds("MyCyvezoCyveZoAssistEndedWithErrorText"), float.NaN,
                    DialogPlacement.NotSet, null, false, onDlgClosed, true, null, GNOrientation.Horizontal,
                    UITestIDs.DialogBoxConsentMissing);

                logger.Error(ex, "Failed to handle existing consent.");
                return ConsentResult.Unknown;
            }
        }
        public async Task<ConsentResult> UserConsentRegistered(IConsentManager mgr, ConsentResponse response)
        {
            response.ConsentResult = CreateConsentResultForExisting(response);
            ConsentResponse = response;

            try
            {
                await mgr.GiveConsentAsync(ConsentResponse);
                // Releases HandleConsentNeededAsync only after the manager has accepted the
                // response.
                consentCloudHasResponseSignal.Set();
            }
            catch (System.Net.WebException wex)
            {
                SetConsentResult(ConsentResult.AgreementFlowFailedAgreementPostToCloudWebException);

                logger.Error(wex, $"Failed to handle missing consent (WebException).");

                // The first failure records the failure code and keeps the page wait open; a later
                // failure in the same handler instance releases the wait with that code, because
                // the flag stays true for the handler's lifetime.
                if (HasRetriedErrorOnce)
                {
                    consentCloudHasResponseSignal.Set();
                }

                HasRetriedErrorOnce = true;
                return ConsentResponse.ConsentResult;
            }
            catch (Exception ex)
            {
                SetConsentResult(ConsentResult.AgreementFlowFailedAgreementPostToCloudException);

                logger.Error(ex, $"Failed to handle missing consent (Exception).");

                if (HasRetriedErrorOnce)
                {
                    consentCloudHasResponseSignal.Set();
                }

                HasRetriedErrorOnce = true;
                return ConsentResponse.ConsentResult;
            }

            return ConsentResponse.ConsentResult;
        }


        /// <summary>
        /// Method to interpret User response for the newly added Services
        /// </summary>
        private ConsentResult CreateConsentResultForExisting(ConsentResponse response)
        {
            ConsentResult result = ConsentResult.Unknown;

            // Agreement yields the agrees-with-existing-services result and refusal the
            // declines-newly-added-services result; since the input is a bool, the Unknown default
            // is never returned.
            if (response.IsServicesGivenByUser)
            {
                result = ConsentResult.PrivacyConsentDialogFlowUserAgreesWithExistingServices;
            }
            else if (!response.IsServicesGivenByUser)
            {
                result = ConsentResult.PrivacyExistingConsentFlowUserDeclinesNewlyAddedServices;
            }

            return result;
        }

        public void AbortConsentFlow(IConsentManager mgr)
        {
            // The response is replaced and set to Unknown before Set, so the released wait reads
            // Unknown rather than an earlier result.
            ConsentResponse = new ConsentResponse(mgr.ConsentContextInstance);
            SetConsentResult(ConsentResult.Unknown);
            consentCloudHasResponseSignal.Set();
        }

        void SetConsentResult(ConsentResult result)
        {
            // Builds the response lazily from the stored manager's context, so the second check
            // then always holds.
            if (ConsentResponse == null)
            {
                ConsentResponse = CreateConsentResponse();
            }

            if (ConsentResponse != null)
            {
                ConsentResponse.ConsentResult = result;
            }
        }

        private ConsentResponse CreateConsentResponse()
        {
            return new ConsentResponse(_consentManager.ConsentContextInstance);
        }

        private async Task<bool> ShowConsentUserDialog(ConsentState state)
        {
            consentDialogResponseSignal.Reset();
            // Captured by both button commands, which assign it before signalling, so it holds the
            // user's choice when the wait below ends.
            var proceed = false;
            MvxCommand btnOkCommand = new MvxCommand(() => {
                proceed = true;
                consentDialogResponseSignal.Set();
            });

            MvxCommand btnNoCommand = new MvxCommand(() =>
            {
                proceed = false;
                consentDialogResponseSignal.Set();
            });

            // The No thanks button comes first; the continue label depends on the state, Update
            // for updated consent and Renew for expired consent.
            var buttons = new List<DialogButtonViewModel>
            {
                DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("ConsentPopupButtonNoThanks"), btnNoCommand),
                DialogViewModelInitArguments.CreateDefaultButton( ShowContinueButtonText(state), btnOkCommand)
            };

            DialogViewModel.ShowDialog(new StringsIds("ConsentPopupTitleExpiredOrRenewal"),
               ShowInfoMessage(state), buttons,
               UITestIDs.DialogBoxConsentMissing);

            // Blocks a thread-pool thread until either button command sets the dialog signal.
            await Task.Run(() => { consentDialogResponseSignal.WaitOne(); });
            return proceed;
        }

        private StringsIds ShowInfoMessage(ConsentState state)
        {
            // Updated and Expired select different body texts; any other state yields an empty
            // StringsIds.
            if (state == ConsentState.Updated)
            {
                return new StringsIds("ConsentPopupTitleExpiredOrRenewalBody2");
            }

            if (state == ConsentState.Expired)
            {
                return new StringsIds("ConsentPopupTitleExpiredOrRenewalBody");
            }

            return new StringsIds();
        }

        private StringsIds ShowContinueButtonText(ConsentState state)
        {
            if (state == ConsentState.Updated)
            {
                return new StringsIds("ConsentPopupButtonUpdate");
            }

            if (state == ConsentState.Expired)
            {
                return new StringsIds("ConsentPopupButtonRenew");
            }

            return new StringsIds();

        }
    }
}
