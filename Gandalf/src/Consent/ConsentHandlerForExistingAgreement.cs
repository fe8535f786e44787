/*
 * Drives consent for a user who already has an agreement. It loads the user's consent into the
 * manager's context, opens the consent launch page and then waits on a background thread until the
 * flow is finished. UserConsentRegistered or AbortConsentFlow fill the shared ConsentResponse and
 * set the signal, which releases the waiting call to return that response's result.
 * HandleConsentNeededAsync must run first, because it resets the signal, before either of the
 * other two is called.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Gandalf.Consent.States;
using Gandalf.Consent.ViewModels;
using Gandalf.Classes;
using Gandalf.ViewModels;
using MvvmCross.Navigation;
using CyveZo.App.Common;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;
using CyveZo.App.Model.Consent;
using ConsentState = CyveZo.App.Model.Consent.ConsentState;

namespace Gandalf.Consent
{
    public class ConsentHandlerForExistingAgreement : IConsentHandler
    {
        static readonly ILogger logger = LogProvider.LogManager.GetLogger<ConsentHandlerForExistingAgreement>();

        private bool HasRetriedErrorOnce;
        private ConsentResponse ConsentResponse { get; set; }

        /// <summary>
        /// Auto-reset event that links the waiting HandleConsentNeededAsync call to the methods
        /// that finish the flow; each Set releases one wait.
        /// </summary>
        private AutoResetEvent consentCloudHasResponseSignal = new AutoResetEvent(false);

        private readonly IMvxNavigationService _navigationService;
        private const string DebugPrefix = "#### ConsentHandlerForExistingAgreement: ";

        public ConsentHandlerForExistingAgreement(IMvxNavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        public async Task<ConsentResult> HandleConsentNeededAsync(IConsentManager mgr, ConsentState state)
        {
            try
            {
                // Clears any signal left from an earlier flow so the wait below does not return at
                // once.
                consentCloudHasResponseSignal.Reset();

                var consent = await mgr.GetUserConsentAsync();
                mgr.ConsentContextInstance = new ConsentContext(consent);

                var initArguments = new ConsentPageViewModelInitArguments() { State = state };
                
                await _navigationService.Navigate<ConsentLaunchViewModel, ConsentPageViewModelInitArguments>(initArguments);

                // Blocks a thread-pool thread, not the caller's thread, until the post succeeds,
                // fails a second time or the flow is aborted.
                await Task.Run(() => { consentCloudHasResponseSignal.WaitOne(); });
                return ConsentResponse.ConsentResult;
            }
            catch (Exception ex)
            {
                // On any failure an error dialog is shown and this call returns Unknown at once;
                // closing the dialog later asks the manager to abort the flow.
                Action<DialogViewModel> onDlgClosed = (dlg) => { mgr.AbortConsentFlow(); };
                logger.Error(ex, "Failed to handle existing consent");
                DialogViewModel.ShowDialog(new StringsIds("ConsentPopupErrorTitle"),
                    new StringsIds("MyCyvezoCyveZoAssistEndedWithErrorText"), float.NaN,
                    DialogPlacement.NotSet, null, false, onDlgClosed, true, null, GNOrientation.Horizontal,
                    UITestIDs.DialogBoxConsentMissing);
                return ConsentResult.Unknown;
            }
        }

        public async Task<ConsentResult> UserConsentRegistered(IConsentManager mgr, ConsentResponse response)
        {
            // The result is derived from the user's choice before the response is handed to the
            // manager, so the manager and the waiting call see the same value.
            response.ConsentResult = CreateConsentResultForExisting(response);
            ConsentResponse = response;

            try
            {
                await mgr.GiveConsentAsync(ConsentResponse);
                consentCloudHasResponseSignal.Set();
            }
            catch (System.Net.WebException wex)
            {
                SetConsentResult(ConsentResult.AgreementFlowFailedAgreementPostToCloudWebException);

                logger.Error(wex, $"Failed to handle missing consent (WebException).");

                // A first failure only records the failure code and leaves the waiting call
                // blocked, which leaves room for another call; from the second failure on the wait
                // is released with the failure code, because the flag is never cleared. Example:
                // fail then succeed gives the agreement result; fail twice gives the failure code.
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

        void SetConsentResult(ConsentResult result)
        {
            if (ConsentResponse != null)
            {
                ConsentResponse.ConsentResult = result;
            }
        }

        private ConsentResult CreateConsentResultForExisting(ConsentResponse response)
        {
            ConsentResult result = ConsentResult.Unknown;

            // Agreement maps to the agrees-with-newly-added-services result and refusal to the
            // declines result; since the input is a bool, the Unknown default is never returned.
            if (response.IsServicesGivenByUser)
            {
                result = ConsentResult.PrivacyExistingConsentFlowUserAgreesWithNewlyAddedServices;
            }
            else if (!response.IsServicesGivenByUser)
            {
                result = ConsentResult.PrivacyExistingConsentFlowUserDeclinesNewlyAddedServices;
            }

            return result;
        }

        public void AbortConsentFlow(IConsentManager mgr)
        {
            consentCloudHasResponseSignal.Set();
            ConsentResponse = new ConsentResponse(mgr.ConsentContextInstance);
            SetConsentResult(ConsentResult.PrivacyFlowCanceledByUser);
        }
    }
}
