namespace Gandalf.Consent
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;

    using MvvmCross;
    using MvvmCross.Commands;
    using MvvmCross.Navigation;

    using CyveZo.App.Common;
    using CyveZo.App.Common.Logging;
    using CyveZo.App.Model;
    using CyveZo.App.Model.Consent;
    using ConsentState = CyveZo.App.Model.Consent.ConsentState;

    using Gandalf;
    using Gandalf.Classes;
    using Gandalf.Consent.Proxy;
    using Gandalf.Consent.States;
    using Gandalf.Consent.ViewModels;
    using Gandalf.ViewModels;

    /// <summary>
    /// Handles the states where the cloud agreement exists but is expired or older than the latest
    /// version. The user first picks renew/update or "no thanks" in a dialog, and only then does
    /// the consent flow open.
    /// </summary>
    public class ConsentHandlerForRenew : IConsentHandler
    {
        private static readonly ILogger logger = LogProvider.LogManager.GetLogger<ConsentHandlerForRenew>();

        /// <summary>
        /// The <see cref="IMvxNavigationService"/>
        /// </summary>
        private readonly IMvxNavigationService _navigationService;

        /// <summary>
        /// The container for the data going over the wire when communicating to the consent server.
        /// </summary>
        private ConsentResponse ConsentResponse { get; set; }
        private CyveZo.App.Model.Consent.IConsentManager _consentManager;

        /// <summary>
        /// Released by UserConsentRegistered or AbortConsentFlow. HandleConsentNeededAsync waits on
        /// it after navigating, so the flow only returns once one of those has run.
        /// </summary>
        private AutoResetEvent consentCloudHasResponseSignal = new AutoResetEvent(false);
        /// <summary>
        /// Released by the dialog buttons. ShowConsentUserDialog blocks on it on a pool thread
        /// until the user picks one.
        /// </summary>
        private AutoResetEvent consentDialogResponseSignal = new AutoResetEvent(false);
        /// <summary>
        /// The first cloud failure leaves the waiting flow blocked, so the user can submit once
        /// more. The second failure releases it. The flag is never reset, so every later failure
        /// releases at once.
        /// </summary>
        private bool HasRetriedErrorOnce = false;

        public ConsentHandlerForRenew(IMvxNavigationService navigationService)
        {
            _navigationService = navigationService;
        }
        
        /// <summary>
        /// Executes the process of handling with the user agreement, 
        /// when a consent server returns a consent agreement not matching 
        /// the latest consent version
        /// </summary>
        public async Task<ConsentResult> HandleConsentNeededAsync(CyveZo.App.Model.Consent.IConsentManager mgr, ConsentState state)
        {
            _consentManager = mgr;

            // The dialog must finish before the latest consent is fetched. A decline never
            // contacts the cloud for the agreement text.
            bool shouldRegisterNewConsent = await ShowConsentUserDialog(state);
            // _consentManager was already set before the dialog. CreateConsentResponse reads it if
            // SetConsentResult runs with no stored response.
            _consentManager = mgr;
            try
            {
                if (shouldRegisterNewConsent)
                {
                    // Latest consent information
                    var consentInfo = await mgr.GetLatestConsentAsync();
                    // The launch page reads this context, so it has to be set before the
                    // navigation below.
                    mgr.ConsentContextInstance = new ConsentContext(consentInfo);
                    consentCloudHasResponseSignal.Reset();

                    await _navigationService.Navigate<ConsentLaunchViewModel, ConsentPageViewModelInitArguments>(new ConsentPageViewModelInitArguments { State = state });
                    // The wait runs on a pool thread so the UI thread stays free for the consent
                    // pages. It ends only when the cloud call succeeds, the second failure occurs,
                    // or the flow is aborted.
                    await Task.Run(() => { consentCloudHasResponseSignal.WaitOne(); });
                    return ConsentResponse.ConsentResult;
                }
                else
                {
                    // A decline is recorded as Deferred. SetConsentResult creates the response
                    // from the current context if none exists yet.
                    SetConsentResult(ConsentResult.Deferred);
                    // This is the only place this handler sets the badge. The badge count is 1
                    // only for a Deferred result on a request the user did not start.
                    mgr.UpdateNotificationsCount(ConsentResponse.ConsentResult);
                    return ConsentResponse.ConsentResult;
                }
            }
            catch (Exception ex)
            {
                // The flow is aborted only when the user dismisses the error dialog. Until then
                // the manager still counts a request as in progress.
                Action<DialogViewModel> dialogCallback = dlg => { mgr.AbortConsentFlow(); };

                DialogViewModel.ShowDialog(title: new StringsIds("ConsentPopupErrorTitle"),
                                            message: new StringsIds("MyCyvezoCyveZoAssistEndedWithErrorText"),
                                            yOffset: float.NaN,
                                            dPlacement: DialogPlacement.NotSet,
                                            checkboxText: null,
                                            isChecked: false,
                                            completionHandler: dialogCallback,
                                            androidDismiss: true,
                                            image: null,
                                            orientation: GNOrientation.Horizontal,
                                            uitestid: UITestIDs.DialogBoxConsentMissing);

                logger.Error(ex, "Failed to handle existing consent");
                // Any failure while fetching or navigating is reported as Deferred, so the caller
                // may prompt again later.
                return ConsentResult.Deferred;
            }
        }

        /// <summary>
        /// Persists the explicit consent determined by the Assist startup.
        /// </summary>
        /// <param name="response">Object containing the consent signature etc</param>
        public async Task<ConsentResult> UserConsentRegistered(CyveZo.App.Model.Consent.IConsentManager mgr, ConsentResponse response)
        {
            // The result is derived here from the user's choice, which replaces any value the
            // caller set. Services given maps to Renewed, otherwise to Withdrawn.
            response.ConsentResult = CreateConsentResultForExisting(response);
            // Stores the response for later retrival
            this.ConsentResponse = response;

            try
            {
                // GiveConsentAsync sends Renewed as a submit and Withdrawn as an update.
                await mgr.GiveConsentAsync(ConsentResponse);
                consentCloudHasResponseSignal.Set();
            }
            catch (WebException wex)
            {
                // A WebException is reported as a timeout. Every other exception is reported as
                // OtherError.
                SetConsentResult(ConsentResult.CloudNoAgreementTimeOut);
                logger.Error(wex, "Failed to handle missing consent. WebException");
                if (HasRetriedErrorOnce)
                    consentCloudHasResponseSignal.Set();
                HasRetriedErrorOnce = true;
                return ConsentResponse.ConsentResult;
            }
            catch (Exception ex)
            {
                SetConsentResult(ConsentResult.CloudNoAgreementOtherError);
                logger.Error(ex, "Failed to handle missing consent. Exception");
                if (HasRetriedErrorOnce)
                    consentCloudHasResponseSignal.Set();
                HasRetriedErrorOnce = true;
                return ConsentResponse.ConsentResult;
            }

            return ConsentResponse.ConsentResult;
        }

        /// <summary>
        /// IsServicesGivenByUser is a bool, so the result is always Renewed or Withdrawn and the
        /// Deferred default is never returned.
        /// </summary>
        private ConsentResult CreateConsentResultForExisting(ConsentResponse response)
        {
            ConsentResult result = ConsentResult.Deferred;

            if (response.IsServicesGivenByUser)
            {
                result = ConsentResult.Renewed;
            }
            else if (!response.IsServicesGivenByUser)
            {
                result = ConsentResult.Withdrawn;
            }

            return result;
        }

        /// <summary>
        /// Called by the manager when the user leaves the flow. It replaces any stored response
        /// with a Deferred one and releases the waiting handler.
        /// </summary>
        public void AbortConsentFlow(CyveZo.App.Model.Consent.IConsentManager mgr)
        {
            // Stores the response for later retrival
            this.ConsentResponse = new ConsentResponse(mgr.ConsentContextInstance);
            SetConsentResult(ConsentResult.Deferred);
            consentCloudHasResponseSignal.Set();
        }

        private void SetConsentResult(ConsentResult result)
        {
            // The response is created on demand because a decline happens before any response has
            // been built.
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

        /// <summary>
        /// The signal is reset first so that a Set left over from an earlier dialog cannot return
        /// before the user chooses.
        /// </summary>
        private async Task<bool> ShowConsentUserDialog(ConsentState state)
        {
            consentDialogResponseSignal.Reset();
            var proceed = false;
            var renewCallback = new MvxCommand(() => { proceed = true; consentDialogResponseSignal.Set(); });
            var cancelCallback = new MvxCommand(() => { proceed = false; consentDialogResponseSignal.Set(); });

            // The list order sets the button order: "no thanks" first, then renew/update.
            List<DialogButtonViewModel> contexts = new List<DialogButtonViewModel>
            {
                DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("ConsentPopupButtonNoThanks"), cancelCallback),
                DialogViewModelInitArguments.CreateDefaultButton(ShowContinueButtonText(state), renewCallback)
            };
            DialogViewModel.ShowDialog(title: new StringsIds("ConsentPopupTitleExpiredOrRenewal"),
                                       message: ShowInfoMessage(state),
                                        buttons: contexts,
                                       uitestid: UITestIDs.DialogBoxConsentMissing);
            await Task.Run(() => { consentDialogResponseSignal.WaitOne(); });
            return proceed;
        }

        /// <summary>
        /// Only LatestConsentNotAccepted and Expired have text. Any other state gets an empty
        /// StringsIds.
        /// </summary>
        private StringsIds ShowInfoMessage(ConsentState state)
        {
            if (state == ConsentState.LatestConsentNotAccepted)
            {
                return new StringsIds("ConsentPopupTitleExpiredOrRenewalBody2");
            }
            else if (state == ConsentState.Expired)
            {
                return new StringsIds("ConsentPopupTitleExpiredOrRenewalBody");
            }
            else return new StringsIds();
        }

        /// <summary>
        /// The button reads "Update" for a newer version and "Renew" for an expired agreement.
        /// Other states get an empty label.
        /// </summary>
        private StringsIds ShowContinueButtonText(ConsentState state)
        {
            if (state == ConsentState.LatestConsentNotAccepted)
            {
                return new StringsIds("ConsentPopupButtonUpdate");
            }
            else if (state == ConsentState.Expired)
            {
                return new StringsIds("ConsentPopupButtonRenew");
            }
            else return new StringsIds();
        }
    }
}
