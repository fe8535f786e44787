namespace Gandalf.Consent
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Threading;
    using System.Threading.Tasks;

    using MvvmCross;
    using MvvmCross.Navigation;

    using CyveZo.App.Accessory;
    using CyveZo.App.Common;
    using Nito.AsyncEx;
    using CyveZo.App.Common.Logging;
    using CyveZo.App.Model;
    using CyveZo.App.Model.Consent;
    using static CyveZo.App.Model.HearingInstrumentCheckerJSON;

    using Persistence;
    using CyveZo.App.Cloud.Extensions;
    using Gandalf.Classes;
    using Gandalf.Consent.Proxy;
    using Gandalf.Managers;
    using CyveZo.App.Cloud;
    using GN.Fitting.DeviceStorage.PatientConsentSpace;
    
    /// <summary>
    /// Defines the logic to handle the consent flow
    /// </summary>
    public class ConsentManager : IConsentManager
    {
        private static readonly ILogger logger = LogProvider.LogManager.GetLogger<ConsentManager>();
        private bool _isConsentScheduled;
        /// <summary>
        /// True while an automatic request waits for BeginScheduledConsentRequest. Cleared when the
        /// flow exits.
        /// </summary>
        public bool IsConsentScheduled
        {
            get { return _isConsentScheduled; }
            private set { _isConsentScheduled = value; }
        }

        /// <summary>
        /// Dependency injection to <see cref="IConsentContext"/>.
        /// </summary>
        public IConsentContext ConsentContextInstance { get; set; }

        private readonly IHearingModel _hearingModel;
        private readonly IPersistenceManager _persistenceManager;

        /// <summary>
        /// Read from storage on every access, so resets made by GiveConsentAsync take effect at
        /// once.
        /// </summary>
        private int _numberOfConsentAborts => _persistenceManager.GetUserSettingAsInt("settings.consent.numberofdeclines");

        private readonly Dictionary<ConsentState, IConsentHandler> consentHandlers = new Dictionary<ConsentState, IConsentHandler>();
        /// <summary>
        /// Serialises handler runs so only one consent flow executes at a time.
        /// </summary>
        private readonly AsyncLock requestConsentLock = new AsyncLock();

        private AutoResetEvent _uiDidExitSignal = new AutoResetEvent(false);
        private AutoResetEvent _scheduledConsentRequestSignal = new AutoResetEvent(false);

        private IConsentHandler _handler;

        private const string CurrentUtcStartTimeKey = "Gandalf.Consent.ConsentRule.CurrentUtcStartTimeKey";

        public ConsentManager(IMvxNavigationService navigationService, IHearingModel model, IPersistenceManager persistenceManager)
        {
            _hearingModel = model;
            _persistenceManager = persistenceManager;
            RegisterConsentHandlerForStates(new ConsentHandlerForRenew(navigationService), new[] { ConsentState.LatestConsentNotAccepted });
            RegisterConsentHandlerForStates(new ConsentHandlerForExpired(navigationService), new[] { ConsentState.Expired });
            RegisterConsentHandlerForStates(new ConsentHandlerForExistingAgreement(navigationService), new[] { ConsentState.HasActiveAgreement });
            // One handler instance serves both states, so they share its signal and retry flag.
            RegisterConsentHandlerForStates(new ConsentHandlerForMissingConsent(navigationService, persistenceManager), new[] { ConsentState.DoesNotExistInCloud, ConsentState.WillNeverExpire });
            RegisterConsentHandlerForStates(new ConsentHandlerForNoAction(), new[] { ConsentState.AgreementIsNotApplicable, ConsentState.CloudIsNotAvailable });
            RegisterConsentHandlerForStates(new ConsentHandlerForWithdrawnNoRegistration(navigationService, persistenceManager), new[] { ConsentState.HasBeenWithdrawn });
        }

        public IConsentHandler GetConsentHandlerForstate(ConsentState state)
        {
            return consentHandlers.TryGetValue(state, out IConsentHandler handler) ? handler : null;
        }

        /// <summary>
        /// Registers an IConsentHandler to handle consent flow dependent on the provided ConsentState
        /// </summary>
        public void RegisterConsentHandlerForStates(IConsentHandler handler, IEnumerable<ConsentState> states)
        {
            foreach (var state in states)
            {
                // A later registration for the same state replaces the earlier one.
                consentHandlers[state] = handler;
            }
        }

        /// <summary>
        /// Gets the latest consent information from the consent server
        /// </summary>
        /// <returns><see cref="ConsentInfo"/></returns>
        public async Task<ConsentInfo> GetLatestConsentAsync()
        {
            // Demo mode returns local data and never contacts the cloud.
            if (_hearingModel.DemoMode)
            {
                return await Task.FromResult(ConsentFactory.GetConsentInfo());
            }
            var cloudManager = await Singleton.Get<ICloudManager>();
            PatientConsentStorageSpace patientData = _hearingModel.CurrentHearingSystem.GetHearingInstrumentWithBestAvailableState().GetPatientConsentData();
            return await cloudManager.Consent.GetLatestConsentAsync(patientData.StoreId, patientData.HcpId);
        }


        /// <summary>
        /// Gets the ConsentInfo about the current hearing instrument user
        /// </summary>
        /// <returns><see cref="ConsentInfo"/></returns>
        public async Task<ConsentInfo> GetUserConsentAsync()
        {
            if (_hearingModel.DemoMode)
            {
                return await Task.FromResult(ConsentFactory.GetConsentInfo());
            }
            return await (await Singleton.Get<ICloudManager>()).Consent.GetPatientConsentedInfoAsync();
        }

        /// <summary>
        /// Gets the ConsentInfo about the current hearing instrument user
        /// </summary>
        /// <returns><see cref="ConsentInfo"/></returns>
        public async Task<ConsentInfo> GetUserConsentStatusAsync()
        {
            if (_hearingModel.DemoMode)
            {
                return await Task.FromResult(ConsentFactory.GetConsentInfo());
            }
            return await (await Singleton.Get<ICloudManager>()).Consent.GetPatientConsentStatusAsync();
        }

        /// <summary>
        /// Submits consent information to the consent server
        /// </summary>
        /// <param name="result"><see cref="ConsentResponse"/></param>
        public async Task GiveConsentAsync(ConsentResponse result)
        {
            var cloudManager = await Singleton.Get<ICloudManager>();

            // Deferred and NotApplicable send nothing. Results that grant or update consent also
            // clear the decline count and the one-day delay. Any unlisted result throws.
            switch (result.ConsentResult)
            {
                case ConsentResult.Deferred:
                case ConsentResult.NotApplicable:
                    return;
                case ConsentResult.Renewed:
                case ConsentResult.Missing_Result_WasProvidedByUser:
                case ConsentResult.Accepted:
                    {
                        ResetStoredValuesForIsPromptForConsentAllowed();
                        await cloudManager.Consent.SubmitConsent(result);
                        break;
                    }
                case ConsentResult.Missing_Rejected:
                    {
                        await cloudManager.Consent.SubmitConsent(result);
                        break;
                    }
                case ConsentResult.Updated:
                case ConsentResult.Missing_Updated:
                    {
                        ResetStoredValuesForIsPromptForConsentAllowed();
                        await cloudManager.Consent.UpdateConsent(result);
                        break;
                    }
                case ConsentResult.Withdrawn:
                    {
                        await cloudManager.Consent.UpdateConsent(result);
                        break;
                    }
                default:
                    throw new ArgumentOutOfRangeException(nameof(result), result, "The provided result is not in the supported range");
            }
        }

        private void ResetStoredValuesForIsPromptForConsentAllowed()
        {
            // Clearing the count and setting the last request to MinValue make the next automatic
            // prompt allowed at once.
            _persistenceManager.SetUserSetting("settings.consent.numberofdeclines", 0);
            SetLastConsentRequest(DateTime.MinValue);
        }

        /// <summary>
        /// Determines if the rule has been satisfied to allow the consent flow to launch.
        /// </summary>
        /// <returns><see cref="bool"/></returns>
        public bool IsPromptForConsentAllowedAsync()
        {
            if (HearingInstrumentCheckerData.CloudDisabled)
            {
                return false;
            }
            // Automatic prompts stop after the third stored decline (count 3 > 2).
            if (_numberOfConsentAborts > 2)
            {
                return false;
            }
            if (!AskAgainDelayExpired())
            {
                return false;
            }

            var previousConsentVersion = _persistenceManager.GetUserSettingAsInt("settings.cloud.latestUserConsent");
            // The stored value is a ConsentResult saved by PersistUserConsent, not a version
            // number. A stored rejection blocks automatic prompts.
            if (previousConsentVersion == (int)ConsentResult.Missing_Rejected)
            {
                return false;
            }
            return true;
        }
        public void BeginScheduledConsentRequest()
        {
            _scheduledConsentRequestSignal.Set();
        }
        /// <summary>
        /// Requests the current user's consent status from the consent server
        /// </summary>
        public async Task<ConsentResult> RequestConsentAsync(ConsentState state, bool requestInitiatedByUser = true)
        {
            // A flow already waiting for the user is not started twice, whoever asks.
            if (_isConsentWaitingForUserInput)
            {
                return ConsentResult.AgreementRequestIsInProgress;
            }

            // Requests the user starts skip the schedule, the decline limit and the one-day delay.
            if (requestInitiatedByUser)
            {
                return await HandleRequestConsentAsync(state, requestInitiatedByUser);
            }
            if (IsConsentScheduled)
            {
                return ConsentResult.AgreementRequestIsInProgress;
            }

            if (!IsPromptForConsentAllowedAsync())
            {
                return ConsentResult.Deferred;
            }

            _isConsentScheduled = true;
            // The state is saved before startup begins, so it is available while waiting for the
            // signal.
            _persistenceManager.SetUserSetting("settings.consent.lastknownconsentstate", (int)state);

            Mvx.IoCProvider.GetSingleton<IStartupManager>().Start();

            // Waits on a pool thread until BeginScheduledConsentRequest releases the signal. The
            // request stays pending until then.
            await Task.Run(() => { _scheduledConsentRequestSignal.WaitOne(); });

            // Checked again because a user-started flow may have begun during the wait.
            if (_isConsentWaitingForUserInput)
            {
                return ConsentResult.AgreementRequestIsInProgress;
            }

            return await HandleRequestConsentAsync(state, requestInitiatedByUser);
        }

        private bool _isConsentWaitingForUserInput;

        private async Task<ConsentResult> HandleRequestConsentAsync(ConsentState state, bool requestInitiatedByUser)
        {
            _isConsentWaitingForUserInput = true;
            _lastRequestInitiatedByUser = requestInitiatedByUser;
            _persistenceManager.SetUserSetting("settings.consent.lastknownconsentstate", (int)state);

            ConsentResult result = ConsentResult.Deferred;
            logger.Trace("RequestConsentAsync – state: {0}", state);

            _handler = GetConsentHandlerForstate(state);

            // A state with no handler exits at once, which clears the in-progress flags.
            if (_handler == null)
            {
                RaiseWillExit();
                return result;
            }

            using (var releaser = await requestConsentLock.LockAsync())
            {
                // used to make sure we are only launching the UI once after ~24h
                SetLastConsentRequest(DateTime.UtcNow);
                try
                {
                    result = await _handler.HandleConsentNeededAsync(this, state);
                }
                catch
                {
                    RaiseWillExit();
                    throw;
                }

                if (ConsentContextInstance == null)
                {
                    RaiseWillExit();
                }
                else
                {
                    // The flags stay set until the context raises WillExit, after the pages close.
                    ConsentContextInstance.WillExit += ConsentContextInstance_WillExit;
                }
                return result;
            }
        }

        private void ConsentContextInstance_WillExit(object sender, EventArgs e)
        {
            RaiseWillExit();
        }

        private void RaiseWillExit()
        {
            _isConsentScheduled = false;
            _isConsentWaitingForUserInput = false;

            if (ConsentContextInstance != null)
            {
                // Unsubscribing here stops one context from raising exit more than once.
                ConsentContextInstance.WillExit -= ConsentContextInstance_WillExit;
            }
            _uiDidExitSignal.Set();
            WillExit?.Invoke(this, new EventArgs());
        }

        public async Task<ConsentResult> PersistUserConsent(ConsentResponse context)
        {
            // Saved before submitting, so even a submit that fails leaves this result for
            // IsPromptForConsentAllowedAsync.
            _persistenceManager.SetUserSetting("settings.cloud.latestUserConsent", (int)context.ConsentResult);
            // _handler is the handler chosen by the most recent request.
            return await _handler.UserConsentRegistered(this, context);
        }

        public void AbortConsentFlow()
        {
            if (_handler == null)
            {
                return;
            }
            _handler.AbortConsentFlow(this);
            RaiseWillExit();
        }

        /// <summary>  
        /// In the event that the user does not complete the consent agreement. 
        /// Updates the number of available notifications. 
        /// </summary>
        public void UpdateNotificationsCount(ConsentResult result)
        {
            var badgeManager = Mvx.IoCProvider.GetSingleton<IBadgeManager>();
            string key = "ConsentCountKey";
            int count = 0;

            // The badge shows only when an automatic prompt was deferred. Any other result clears
            // it to 0.
            if (result == ConsentResult.Deferred && !_lastRequestInitiatedByUser)
            {
                count = 1;
            }

            badgeManager.SetCount(count, key);
            badgeManager.Save();
        }

        /// <summary>
        /// Determines if the current UTC is after the next consent request as allowed.
        /// </summary>
        /// <returns><see cref="bool"/></returns>
        private bool AskAgainDelayExpired()
        {
            var delay = TimeSpan.FromDays(1);
            // With the last request at 10:00 UTC, prompts are allowed only after 10:00 UTC the
            // next day. MinValue always counts as expired.
            return DateTime.UtcNow > (GetLastConsentRequest() + delay);
        }

        /// <summary>
        /// Gets the UTC of the last consent registration
        /// </summary>
        /// <returns><see cref="DateTime"/></returns>
        private DateTime GetLastConsentRequest()
        {
            var lastConsentRequest = _persistenceManager.GetUserSettingAsString(CurrentUtcStartTimeKey);
            return string.IsNullOrEmpty(lastConsentRequest)
                ? DateTime.MinValue
                : DateTime.Parse(lastConsentRequest, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Persists a <see cref="DateTime"/> when requesting the consent agreement.
        /// </summary>
        private void SetLastConsentRequest(DateTime dt)
        {
            _persistenceManager.SetUserSetting(CurrentUtcStartTimeKey, dt.ToString(CultureInfo.InvariantCulture));
        }

        public event EventHandler WillExit;
        private bool _lastRequestInitiatedByUser;
    }
}
