namespace Gandalf.Consent
{
    using System;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;

    using MvvmCross;
    using MvvmCross.Navigation;

    using CyveZo.App.Common;
    using CyveZo.App.Common.Logging;
    using CyveZo.App.Model;
    using CyveZo.App.Model.Consent;
    using ConsentState = CyveZo.App.Model.Consent.ConsentState;

    using Persistence;

    using Gandalf;
    using Gandalf.Classes;
    using Gandalf.Consent.Proxy;
    using Gandalf.Consent.States;
    using Gandalf.Consent.ViewModels;
    using Gandalf.ViewModels;
    using Gandalf.ViewModels.Common;
    
    /// <summary>
    /// Handles the consent state: <see cref="ConsentState.HasBeenWithdrawn"/> 
    /// coming from the consent server.
    /// </summary>
    public class ConsentHandlerForWithdrawnNoRegistration : IConsentHandler
    {
        /// <summary>
        /// Not used by any code shown.
        /// </summary>
        private const string DebugPrefix = "#### ConsentHandlerForWithdrawnNoRegistration: ";

        private static readonly ILogger logger = LogProvider.LogManager.GetLogger<ConsentHandlerForWithdrawnNoRegistration>();

        /// <summary>
        /// The <see cref="IMvxNavigationService"/>
        /// </summary>
        private readonly IMvxNavigationService _navigationService;

        /// <summary>
        /// The container for the data going over the wire when communicating to the consent server.
        /// </summary>
        private ConsentResponse ConsentResponse { get; set; }
        /// <summary>
        /// Released by UserConsentRegistered or AbortConsentFlow. It is reset at the start of each
        /// request so a Set from an earlier run does not end this one early.
        /// </summary>
        private AutoResetEvent consentCloudHasResponseSignal = new AutoResetEvent(false);
        private int currentConsentAbortCount;
        /// <summary>
        /// The first cloud failure keeps the flow waiting so the user can retry. Later failures
        /// release it, because the flag is never cleared.
        /// </summary>
        private bool HasRetriedErrorOnce = false;
        /// <summary>
        /// Static, so every instance shares the persistence manager set by the last constructor.
        /// </summary>
        private static IPersistenceManager _persistenceManager;
        public ConsentHandlerForWithdrawnNoRegistration(IMvxNavigationService navigationService, IPersistenceManager persistenceManager)
        {
            _navigationService = navigationService;
            _persistenceManager = persistenceManager;
            // The decline count is loaded once at construction, and a negative stored value is
            // clamped to 0. Resets done by the manager later are not seen by this cached count.
            var userSetting = _persistenceManager.GetUserSettingAsInt("settings.consent.numberofdeclines");
            currentConsentAbortCount = Math.Max(userSetting, 0);
        }


        /// <summary>
        /// Keep track of the number of times a user has declined to consent on first launch or missing.
        /// </summary>
        private void IncrementConsentAbortCount()
        {
            currentConsentAbortCount++;
            // The count is persisted because the manager stops automatic prompts once the stored
            // count is above 2.
            _persistenceManager.SetUserSetting("settings.consent.numberofdeclines", currentConsentAbortCount);
        }

        public async Task<ConsentResult> HandleConsentNeededAsync(CyveZo.App.Model.Consent.IConsentManager mgr, ConsentState state)
        {
            consentCloudHasResponseSignal.Reset();
            // Unlike the renew handler, there is no choice dialog here: the consent pages open
            // directly.
            return await HandleConsentNeededInternalAsync(mgr, state);
        }

        /// <summary>
        /// Executes the process of handling with the user agreement.
        /// </summary>
        private async Task<ConsentResult> HandleConsentNeededInternalAsync(CyveZo.App.Model.Consent.IConsentManager mgr, ConsentState state)
        {
            try
            {
                // Latest consent information
                var consentInfo = await mgr.GetLatestConsentAsync();
                mgr.ConsentContextInstance = new ConsentContext(consentInfo);

                await _navigationService.Navigate<ConsentLaunchViewModel, ConsentPageViewModelInitArguments>(new ConsentPageViewModelInitArguments { State = state });
                // Blocks on a pool thread until the cloud answers, the flow is aborted, or a
                // second cloud failure occurs.
                await Task.Run(() => { consentCloudHasResponseSignal.WaitOne(); });

                // The badge is updated after every completed flow, not only after a decline.
                mgr.UpdateNotificationsCount(ConsentResponse.ConsentResult);
                return ConsentResponse.ConsentResult;
            }
            catch (Exception ex)
            {
                // Dismissing the error dialog aborts the flow. That also increments the decline
                // count.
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

                logger.Error(ex, "Failed to handle existing consent. Exception");

                 SetConsentResult(ConsentResult.Deferred);
                 // ConsentResponse can still be null if the failure came before any response was
                 // stored, so Deferred is the fallback.
                 return ConsentResponse?.ConsentResult ?? ConsentResult.Deferred;
            }
        }

        private void SetConsentResult(ConsentResult result)
        {
            // Unlike the renew handler, this never creates a response. The call is a no-op when
            // none is stored.
            if (ConsentResponse != null)
            {
                ConsentResponse.ConsentResult = result;
            }
        }

        public void AbortConsentFlow(CyveZo.App.Model.Consent.IConsentManager mgr)
        {
            // Stores the response for later retrival
            this.ConsentResponse = new ConsentResponse(mgr.ConsentContextInstance);
            // Every abort counts as one decline, whether the user cancelled or dismissed an error.
            IncrementConsentAbortCount();
            SetConsentResult(ConsentResult.Deferred);
            consentCloudHasResponseSignal.Set();
        }

        /// <summary>
        /// Persists the explicit consent determined by the Assist startup.
        /// </summary>
        /// <param name="response">Object containing the consent signature etc</param>
        public async Task<ConsentResult> UserConsentRegistered(CyveZo.App.Model.Consent.IConsentManager mgr, ConsentResponse response)
        {
            // The user's choice becomes Missing_Result_WasProvidedByUser or Missing_Rejected, and
            // this replaces the result the caller passed in.
            response.ConsentResult = CreateConsentResultForMissing(response);
            // Stores the response for later retrival
            this.ConsentResponse = response;

            try
            {
                await mgr.GiveConsentAsync(ConsentResponse);
                consentCloudHasResponseSignal.Set();
            }
            catch (WebException wex)
            {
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

        private ConsentResult CreateConsentResultForMissing(ConsentResponse response)
        {
            ConsentResult result = ConsentResult.Deferred;

            if (response.IsServicesGivenByUser)
            {
                result = ConsentResult.Missing_Result_WasProvidedByUser;
            }
            else if (!response.IsServicesGivenByUser)
            {
                result = ConsentResult.Missing_Rejected;
            }

            return result;
        }
    }
}
