/*
 * Handles a user who has no consent. It loads the latest consent into the manager's context,
 * resolves how to present it, opens the consent launch page and waits on a thread-pool thread
 * until UserConsentRegistered or AbortConsentFlow fills ConsentResponse and sets the signal. After
 * the wait the manager's notification count is updated with the result. Each abort raises a
 * decline count stored in user settings, and a grace handler index is persisted there too; both
 * are read back at construction, so they survive restarts.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Gandalf.Consent.States;
using Gandalf.Consent.ViewModels;
using Gandalf.Classes;
using Gandalf.ViewModels;
using MvvmCross.Navigation;
using Persistence;
using CyveZo.App.Common;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;
using CyveZo.App.Model.Consent;
using ConsentState = CyveZo.App.Model.Consent.ConsentState;

namespace Gandalf.Consent
{

    public class ConsentHandlerForMissingConsent : IConsentHandler
    {
        static readonly ILogger logger = LogProvider.LogManager.GetLogger<ConsentHandlerForMissingConsent>();

        const string CurrentGraceHandlerIndexKey = "Gandalf.Consent.ConsentHandlerForMissingConsent.CurrentGraceHandlerIndexKey";

        /// <summary>
        /// Ordered grace handlers that the persisted index walks through from the start: first a
        /// check-count rule of 2, then a 14-day interval rule.
        /// </summary>
        IConsentGracePeriodHandler[] graceHandlers = new IConsentGracePeriodHandler[]
        {
            new CountBasedConsentGracePeriodHandler {NumberOfChecks = 2},
            new IntervalBasedConsentGracePeriodHandler {Interval = TimeSpan.FromDays(14)}
        };
        int currentGraceHandlerIndex = 0;
        int currentConsentAbortCount = 0;
        private bool HasRetriedErrorOnce;

        private readonly IPersistenceManager _persistenceManager;
        private readonly IMvxNavigationService _navigationService;

        private AutoResetEvent consentCloudHasResponseSignal = new AutoResetEvent(false);

        /// <summary>
        /// Gets or sets consent response
        /// </summary>
        private ConsentResponse ConsentResponse { get; set; }

        public ConsentHandlerForMissingConsent(IMvxNavigationService navigationService, IPersistenceManager persistenceManager)
        {
            // Any exception while reading settings is swallowed; the services are assigned before
            // the reads, so they stay set, and any counter not yet read stays 0.
            try
            {
                _navigationService = navigationService;
                _persistenceManager = persistenceManager;

                // Stored values below zero are clamped to 0, so a stored -1 starts at the first
                // grace handler and at zero declines.
                int gracePeriodCount = _persistenceManager.GetUserSettingAsInt(CurrentGraceHandlerIndexKey);
                currentGraceHandlerIndex = Math.Max(gracePeriodCount, 0);

                int consentDeclineCount = _persistenceManager.GetUserSettingAsInt("settings.consent.numberofdeclines");
                currentConsentAbortCount = Math.Max(consentDeclineCount, 0);
            }
            catch (Exception) { }

        }

        public bool ForceConsentHandling { get; set; }

        IConsentGracePeriodHandler GetCurrentGraceHandler()
        {
            // Returns null once the index passes the last handler; for example, index 2 with two
            // handlers gives null.
            if (currentGraceHandlerIndex > graceHandlers.Length - 1)
            {
                return null;
            }

            return graceHandlers[currentGraceHandlerIndex];
        }

        void IncrementCurrentGraceHandler()
        {
            ++currentGraceHandlerIndex;
            // Persisted immediately so that the next constructor reads the advanced index.
            _persistenceManager.SetUserSetting(CurrentGraceHandlerIndexKey, currentGraceHandlerIndex);
        }

        void IncrementConsentAbortCount()
        {
            ++currentConsentAbortCount;
            // Persisted on every abort; for example, a stored 2 becomes 3.
            _persistenceManager.SetUserSetting("settings.consent.numberofdeclines", currentConsentAbortCount);
        }

        public async Task<ConsentResult> HandleConsentNeededAsync(IConsentManager mgr, ConsentState state)
        {
            ConsentPresentationType presentationType = ConsentPresentationType.Default;

            // Reset here, before consent is fetched, so that a signal left from an earlier flow
            // cannot end the wait early.
            consentCloudHasResponseSignal.Reset();

            return await HandleConsentNeededInternalAsync(mgr, state, presentationType);
        }

        private async Task<ConsentResult> HandleConsentNeededInternalAsync(IConsentManager mgr, ConsentState state, ConsentPresentationType presentation)
        {
            try
            {
                // Default becomes ViewModel, so the public entry point always opens the launch
                // page.
                presentation = ResolvePresentationType(presentation);
                var consent = await mgr.GetLatestConsentAsync();
                mgr.ConsentContextInstance = new ConsentContext(consent);

                switch (presentation)
                {
                    case ConsentPresentationType.Dialog:
                        {
                            // The Dialog case opens nothing and goes straight to the wait, which
                            // then ends only through the finishing methods.
                            logger.Debug($"TODO: Show dialog handling consent");
                            break;
                        }
                    case ConsentPresentationType.ViewModel:
                        {
                            var initArguments = new ConsentPageViewModelInitArguments() { State = state };
                            await _navigationService.Navigate<ConsentLaunchViewModel, ConsentPageViewModelInitArguments>(initArguments);

                            break;
                        }
                }

                await Task.Run(() => { consentCloudHasResponseSignal.WaitOne(); });
                // ConsentResponse is assigned by whichever method released the signal before it
                // set it, so it is not null here.
                mgr.UpdateNotificationsCount(ConsentResponse.ConsentResult);
                return ConsentResponse.ConsentResult;
            }
            catch (Exception ex)
            {
                // Closing the error dialog asks the manager to abort the flow.
                Action<DialogViewModel> onDlgClosed = (dlg) => { mgr.AbortConsentFlow(); };
                DialogViewModel.ShowDialog(new StringsIds("ConsentPopupErrorTitle"),
                    new StringsIds("MyCyvezoCyveZoAssistEndedWithErrorText"), float.NaN,
                    DialogPlacement.NotSet, null, false, onDlgClosed, true, null, GNOrientation.Horizontal, 
                    UITestIDs.DialogBoxConsentMissing);

                logger.Error(ex, "Failed to handle existing consent.");
                SetConsentResult(ConsentResult.Unknown);
                // ConsentResponse can still be null if the failure came before any response was
                // stored, so Unknown is the fallback.
                return ConsentResponse?.ConsentResult ?? ConsentResult.Unknown;
            }
        }

        void SetConsentResult(ConsentResult result)
        {
            if (ConsentResponse != null)
            {
                ConsentResponse.ConsentResult = result;
            }
        }

        public void AbortConsentFlow(IConsentManager mgr)
        {
            // The response is created before its result is set, and the signal comes last, so the
            // released wait reads Unknown.
            ConsentResponse = new ConsentResponse(mgr.ConsentContextInstance);
            IncrementConsentAbortCount();
            SetConsentResult(ConsentResult.Unknown);
            consentCloudHasResponseSignal.Set();
        }

        public async Task<ConsentResult> UserConsentRegistered(IConsentManager mgr, ConsentResponse response)
        {
            response.ConsentResult = CreateConsentResultForMissing(response);
            ConsentResponse = response;

            try
            {
                await mgr.GiveConsentAsync(ConsentResponse);
                consentCloudHasResponseSignal.Set();
            }
            catch (System.Net.WebException wex)
            {
                SetConsentResult(ConsentResult.AgreementFlowFailedAgreementPostToCloudWebException);

                logger.Error(wex, $"Failed to handle missing consent. WebException");

                // The first post failure records the failure code and keeps the page wait open; a
                // later failure releases it, because the flag stays true for the handler's
                // lifetime.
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

                logger.Error(ex, $"Failed to handle missing consent. Exception");

                if (HasRetriedErrorOnce)
                {
                    consentCloudHasResponseSignal.Set();
                }

                HasRetriedErrorOnce = true;
                return ConsentResponse.ConsentResult;
            }

            return ConsentResponse.ConsentResult;
        }

        private ConsentPresentationType ResolvePresentationType(ConsentPresentationType requestedType)
        {
            if (requestedType == ConsentPresentationType.Default)
            {
                return ConsentPresentationType.ViewModel;
            }

            return requestedType;
        }

        private ConsentResult CreateConsentResultForMissing(ConsentResponse response)
        {
            ConsentResult result = ConsentResult.Unknown;

            // Full agreement maps to everything agreed, and refusal maps to only the mandatory
            // items accepted.
            if (response.IsServicesGivenByUser)
            {
                result = ConsentResult.PrivacyFlowEverythingUserAgreesTo;
            }
            else if (!response.IsServicesGivenByUser)
            {
                result = ConsentResult.PrivacyFlowOnlyMandatoryAccepted;
            }

            return result;
        }
    }
}
