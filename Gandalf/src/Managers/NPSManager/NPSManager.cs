/*
 * Decides when the NPS survey may be shown and drives its sequence of dialogs. CanStartNPSFlow
 * reads a show count, a submitted score and a timestamp from user settings under
 * settings.npsscore., and clears them after a long gap. StartNPSFlow subscribes to NPSFlowEvents
 * and opens the rating dialog; each handler stores the user's input and navigates to the next
 * dialog. Choosing Not now or submitting closes the flow, which increments the show count, tracks
 * the result and requests completion. The completion handler unsubscribes and clears the in-memory
 * answers, so another flow can start later.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Gandalf.Brands;
using static Gandalf.Brands.CommonCheckerJSON;
using Gandalf.Classes;
using Gandalf.Extensions;
using Gandalf.Managers.StartupManager.Rules;
using Gandalf.ViewModels;
using Gandalf.ViewModels.NPS;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Navigation;
using Newtonsoft.Json;
using CyveZo.App.Cloud;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model.Configuration;
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.Gandalf.Events;
using CyveZo.App.Tracking.Gandalf.Extensions;

namespace Gandalf.Managers.NPSManager
{
    public class NPSManager : INPSManager
    {
        /// <summary>
        /// Scores of 9 and above count as high and select the promoter options; anything lower
        /// selects the detractor options.
        /// </summary>
        private const int HighRating = 9;
        /// <summary>
        /// Day thresholds are compared with DaysSincePreviousNPSScoreShown: 30 days before the
        /// first showing and 7 between the first and second, while more than 180 days triggers a
        /// full reset.
        /// </summary>
        private const int DaysBeforeFirstNPS = 30;
        private const int DaysBeforeSecondNPS = 7;
        private const int DaysUntilNPSReset = 180;
        private const int MaxShowings = 2;
        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger(typeof(NPSManager));
        private readonly IAppRatingManager _appRatingManager;
        private readonly ConfigurationManager _configurationManager;

        private readonly ICloudManager _cloudManager;
        private readonly IMvxNavigationService _navigationService;

        private readonly Persistence.IPersistenceManager _persistenceManager;
        private readonly List<NPSOptions> _highRatingDetailsList;
        private readonly List<NPSOptions> _lowRatingDetailsList;
        private readonly ITracker _tracker;
        private bool _isNPSlowActive;

        private string _nPSFreeText;
        private List<NPSOptions> _ratingDetailsList;
        /// <summary>
        /// A value of -1 means no score has been chosen, and it makes the next real score pick a
        /// fresh options list.
        /// </summary>
        private int _selectedScore = -1;

        public NPSManager(IMvxNavigationService navigationService,
            IAppRatingManager appRatingManager,
            Persistence.IPersistenceManager persistenceManager,
            ConfigurationManager configurationManager,
            ICloudManager cloudManager,
            ITracker tracker,
            INPSFlowEvents npsFlowEvents)
        {
            _navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
            _appRatingManager = appRatingManager ?? throw new ArgumentNullException(nameof(appRatingManager));
            _persistenceManager = persistenceManager ?? throw new ArgumentNullException(nameof(persistenceManager));
            _configurationManager = configurationManager ?? throw new ArgumentNullException(nameof(configurationManager));
            _cloudManager = cloudManager ?? throw new ArgumentNullException(nameof(cloudManager));
            _tracker = tracker ?? throw new ArgumentNullException(nameof(tracker));
            NPSFlowEvents = npsFlowEvents ?? throw new ArgumentNullException(nameof(npsFlowEvents));

            _highRatingDetailsList = GetHighRatingDetailsList();
            _lowRatingDetailsList = GetLowRatingDetailsList();
        }

        /// <summary>
        /// A stored score of 0 or more marks the survey as submitted; the -1 default covers a
        /// missing setting.
        /// </summary>
        private bool DidSubmitNPS => _persistenceManager.GetUserSettingAsInt("settings.npsscore.NPSscore", -1) >= 0;

        /// <summary>
        /// Incremented by IncrementShowCount each time a flow closes, up to MaxShowings.
        /// </summary>
        private int ShowCount => _persistenceManager.GetUserSettingAsInt("settings.npsscore.ShowCount", 0);

        public INPSFlowEvents NPSFlowEvents { get; }

        /// <summary>
        ///     Set by user in UI.
        /// </summary>
        public string NPSQuestions { get; set; }

        /// <summary>
        ///     Free form input from user
        /// </summary>
        public string NPSFreeText
        {
            get => _nPSFreeText;
            // Text is cut to FreeTextCharLimit (125) characters on every assignment, including the
            // ones made from dialog events.
            set => _nPSFreeText = value.Truncate(FreeTextCharLimit);
        }

        public int FreeTextCharLimit => 125;

        public string TrimmedNPSQuestions => TrimNPSQuestions();

        public bool IsNPSEnabled => CommonBrandData.IsNPSEnabled;

        public bool HasHighNPS
        {
            // Reads the stored score, so inside the SelectedScore setter it still reflects the
            // previous score.
            get { return SelectedScore >= HighRating; }
        }

        public bool IsNPSFlowActive
        {
            get => _isNPSlowActive;
            internal set
            {
                if (value == _isNPSlowActive) return;

                Logger.Trace($"IsNPSFlowActive changed from {_isNPSlowActive} to {value}");
                _isNPSlowActive = value;
            }
        }

        public int SelectedScore
        {
            get { return _selectedScore; }
            set
            {
                // The options list is swapped only when no score was set yet or the new score
                // crosses the high/low boundary; the free text is cleared at that point because it
                // was written for the other list.
                if (NeedNewRatingDetailsList(_selectedScore, value))
                {
                    _selectedScore = value;
                    _ratingDetailsList = GetNewRatingDetailsList();
                    NPSFreeText = string.Empty;
                }
                else
                {
                    _selectedScore = value;
                }
            }
        }

        private bool NeedNewRatingDetailsList(int oldRating, int newRating)
        {
            var hasPreviousRating = oldRating == -1;
            // hasPreviousRating is true when the old value is -1. Example: old 7 (low) and new 9
            // gives true, so the promoter list is loaded; old 9 and new 10 gives false, so the
            // current selections are kept.
            var needNewRatingList = HasHighNPS ? newRating < HighRating : newRating >= HighRating;
            return hasPreviousRating || needNewRatingList;
        }

        public void ResetNPSValues()
        {
            ResetSettings("settings.npsscore.");
        }

        public event EventHandler NPSFlowCompleted;

        public virtual bool CanStartNPSFlow()
        {
            if (!IsNPSEnabled)
            {
                return false;
            }
            if (!_cloudManager.Consent.CloudAvailability.CanLogData)
            {
                return false;
            }

            // After more than 180 (speed-adjusted) days since the timestamp, all
            // settings.npsscore. values and the store rating are wiped, and the flow is allowed as
            // soon as the home screen is showing, regardless of earlier counts.
            if (DaysUntilNPSReset < DaysSincePreviousNPSScoreShown())
            {
                ResetNPS();
                return IsHomeScreenReady();
            }

            // After a submission or two showings, the survey stays off until that reset period has
            // passed.
            if (DidSubmitNPS || ShowCount >= MaxShowings)
            {
                return false;
            }

            // With one showing so far, at least 7 days must have passed since it closed. With
            // none, 30 days must have passed since the timestamp was first written, which happens
            // on the first check that finds none.
            if (ShowCount == MaxShowings - 1)
            {
                if (DaysSincePreviousNPSScoreShown() >= DaysBeforeSecondNPS)
                {
                    return IsHomeScreenReady();
                }
            }
            else if (DaysSincePreviousNPSScoreShown() >= DaysBeforeFirstNPS)
            {
                return IsHomeScreenReady();
            }

            // Reached when the wait after the first showing is not yet over.
            return false;
        }

        public List<NPSOptions> GetRatingDetailsList()
        {
            return _ratingDetailsList;
        }

        public async Task<Task> StartNPSFlow()
        {
            // This guard keeps Attach from subscribing the handlers a second time while a flow is
            // running.
            if (IsNPSFlowActive)
                throw new InvalidOperationException("NPS flow is already started");

            Logger.Trace("NPS flow started");

            Attach();

            IsNPSFlowActive = true;

            await ShowNPSDialogAsync();

            return Task.CompletedTask;
        }

        public virtual async Task ShowNPSDialogAsync()
        {
            await _navigationService.Navigate<NPSRatingDialogViewModel>();
        }

        private int DaysSincePreviousNPSScoreShown()
        {
            var npsTimestamp = _persistenceManager.GetUserSettingAsString("settings.npsscore.timestamp");

            if (string.IsNullOrEmpty(npsTimestamp))
            {
                // The first check without a timestamp starts the clock now and counts as zero
                // days, so the 30-day wait runs from the first time this is asked.
                WriteTimeStamp(DateTime.UtcNow);
                return 0;
            }

            // NPSSpeedFactor, defaulting to 1, scales the elapsed time before whole days are
            // taken; TimeSpan.Days drops any fractional day.
            var speedFactor = _configurationManager.Configuration.NPSSpeedFactor.GetValueOrDefault(1);

            // The timestamp was written with the invariant culture and is parsed with the same
            // culture, so it reads back as the moment that was stored.
            var timeSpan = DateTime.UtcNow - DateTime.Parse(npsTimestamp, CultureInfo.InvariantCulture);
            var fastForwardedTimeSpan = timeSpan.MultiplyBy(speedFactor);

            return fastForwardedTimeSpan.Days;
        }

        private bool IsHomeScreenReady()
        {
            // Resolved from the MvvmCross container on every call; the flow may start only while
            // the home view model exists and is currently presented.
            var homeVmProvider = Mvx.IoCProvider.Resolve<IHomeViewModelProvider>();
            if (!homeVmProvider.IsHomeViewModelAvailable()) return false;
            return homeVmProvider.IsHomeCurrentlyPresented();
        }

        /// <summary>
        /// The lists returned here are the two instances built once in the constructor, so the same
        /// objects are handed out each time.
        /// </summary>
        private List<NPSOptions> GetNewRatingDetailsList()
        {
            if (!HasHighNPS)
            {
                return _lowRatingDetailsList;
            }

            return _highRatingDetailsList;
        }

        private List<NPSOptions> GetHighRatingDetailsList()
        {
            return new List<NPSOptions>
            {
                new NPSOptions(false, new StringsIds("NPSMultiSelectPromoter1")),
                new NPSOptions(false, new StringsIds("NPSMultiSelectPromoter2")),
                new NPSOptions(false, new StringsIds("NPSMultiSelectPromoter3")),
                new NPSOptions(false, new StringsIds("NPSMultiSelectPromoter4")),
                new NPSOptions(false, new StringsIds("NPSMultiSelectPromoter5")),
                new NPSOptions(false, new StringsIds("NPSMultiSelectPromoter6")),
                new NPSOptions(false, new StringsIds("NPSMultiSelectPromoter7")),
                new NPSOptions(false, new StringsIds("NPSMultiSelectPromoter8")),
                new NPSOptions(false, new StringsIds("NPSMultiSelectPromoter9"))
            };
        }

        private List<NPSOptions> GetLowRatingDetailsList()
        {
            return new List<NPSOptions>
            {
                new NPSOptions(false, new StringsIds("NPSMultiSelectDetractor1")),
                new NPSOptions(false, new StringsIds("NPSMultiSelectDetractor2")),
                new NPSOptions(false, new StringsIds("NPSMultiSelectDetractor3")),
                new NPSOptions(false, new StringsIds("NPSMultiSelectDetractor4")),
                new NPSOptions(false, new StringsIds("NPSMultiSelectDetractor5")),
                new NPSOptions(false, new StringsIds("NPSMultiSelectDetractor6")),
                new NPSOptions(false, new StringsIds("NPSMultiSelectDetractor7")),
                new NPSOptions(false, new StringsIds("NPSMultiSelectDetractor8")),
                new NPSOptions(false, new StringsIds("NPSMultiSelectDetractor9")),
                new NPSOptions(false, new StringsIds("NPSMultiSelectDetractor10"))
            };
        }

        /// <summary>
        /// Detach must remove exactly these subscriptions; a handler added here but not removed
        /// there would stay attached across flows.
        /// </summary>
        private void Attach()
        {
            NPSFlowEvents.UserSelectedNPSRatingAndContinued += NPSFlowEvent_UserSelectedNPSRatingAndContinued;
            NPSFlowEvents.UserClickedNotNow += NPSFlowEvent_UserClickedNotNow;
            NPSFlowEvents.UserCheckedNPSRatingDetailsAndContinued += NPSFlowEvent_UserCheckedNPSRatingDetailsAndContinued;
            NPSFlowEvents.GoBackToNPSRatingDialog += NPSFlowEvent_GoBackToNPSRatingDialog;
            NPSFlowEvents.GoBackToNPSRatingDetailsDialog += NPSFlowEvent_GoBackToNPSRatingDetailsDialog;
            NPSFlowEvents.UserSubmittedNPSAnswers += NPSFlowEvent_UserSubmittedNPSAnswers;
            NPSFlowEvents.NPSFlowCompleted += NPSFlowEvent_NPSFlowCompleted;
        }

        private void NPSFlowEvent_UserSelectedNPSRatingAndContinued(object sender, int npsScore)
        {
            SelectedScore = npsScore;
            // The navigation task is not awaited, so the handler returns before the details dialog
            // is shown.
            _navigationService.Navigate<NPSRatingDetailsDialogViewModel>();
        }

        private void NPSFlowEvent_UserClickedNotNow(object sender, EventArgs e)
        {
            // Values are cleared before closing, so the tracker records a score of -1 with empty
            // free text, and no score is persisted.
            ClearNPSValues();
            CloseNPSFlow(false);
        }

        private void NPSFlowEvent_UserCheckedNPSRatingDetailsAndContinued(object sender, object ratingDetails)
        {
            // The dialog passes the list back as object; the cast expects a List<NPSOptions> and
            // replaces the stored list with the user's checked selections.
            _ratingDetailsList = (List<NPSOptions>)ratingDetails;
            _navigationService.Navigate<NPSFreeTextDialogViewModel>();
        }

        private void NPSFlowEvent_GoBackToNPSRatingDialog(object sender, object ratingDetails)
        {
            _ratingDetailsList = (List<NPSOptions>)ratingDetails;
            _navigationService.Navigate<NPSRatingDialogViewModel>();
        }

        private void NPSFlowEvent_GoBackToNPSRatingDetailsDialog(object sender, string npsFreeText)
        {
            NPSFreeText = npsFreeText;
            _navigationService.Navigate<NPSRatingDetailsDialogViewModel>();
        }

        private void NPSFlowEvent_UserSubmittedNPSAnswers(object sender, string npsFreeText)
        {
            // The free text is stored first, so CloseNPSFlow persists and tracks it together with
            // the score.
            NPSFreeText = npsFreeText;
            CloseNPSFlow(true);
        }

        private void NPSFlowEvent_NPSFlowCompleted(object sender, EventArgs e)
        {
            // Runs when NPSFlowEvents reports completion, which CloseNPSFlow requests through
            // RaiseNPSFlowCompleted; unsubscribing and clearing the active flag lets StartNPSFlow
            // run again.
            Detach();
            ClearNPSValues();
            IsNPSFlowActive = false;
        }

        private void ClearNPSValues()
        {
            // Setting -1 goes through the SelectedScore setter: from a high score this loads the
            // detractor list, while from a low score the current list is kept.
            SelectedScore = -1;
            NPSQuestions = string.Empty;
            NPSFreeText = string.Empty;
        }

        private void Detach()
        {
            NPSFlowEvents.UserSelectedNPSRatingAndContinued -= NPSFlowEvent_UserSelectedNPSRatingAndContinued;
            NPSFlowEvents.UserClickedNotNow -= NPSFlowEvent_UserClickedNotNow;
            NPSFlowEvents.UserCheckedNPSRatingDetailsAndContinued -= NPSFlowEvent_UserCheckedNPSRatingDetailsAndContinued;
            NPSFlowEvents.GoBackToNPSRatingDialog -= NPSFlowEvent_GoBackToNPSRatingDialog;
            NPSFlowEvents.GoBackToNPSRatingDetailsDialog -= NPSFlowEvent_GoBackToNPSRatingDetailsDialog;
            NPSFlowEvents.UserSubmittedNPSAnswers -= NPSFlowEvent_UserSubmittedNPSAnswers;
            NPSFlowEvents.NPSFlowCompleted -= NPSFlowEvent_NPSFlowCompleted;
        }

        private void CloseNPSFlow(bool submitted)
        {
            // Incrementing first lets SetUserScoreType see the new count, so the first closing
            // reports First and the second reports Second.
            IncrementShowCount();

            var scoreType = SetUserScoreType();

            if (submitted)
            {
                // Only a submitted answer writes the score, which DidSubmitNPS then treats as
                // final until the reset period.
                _persistenceManager.SetUserSetting("settings.npsscore.NPSscore", SelectedScore);
            }

            // Tracking reads the current score, the options JSON and the free text, so it must run
            // before completion clears them.
            _tracker.NPSScoreEvent().ScoreChanged(scoreType, submitted, SelectedScore, TrimmedNPSQuestions, NPSFreeText);

            NPSFlowEvents.RaiseNPSFlowCompleted();

            Logger.Trace("NPS flow closed");
        }

        private string TrimNPSQuestions()
        {
            // A null list means no score was chosen since construction, and an empty string is
            // tracked.
            if (_ratingDetailsList == null)
            {
                return string.Empty;
            }

            var options = new Dictionary<string, bool>();

            foreach (var npsOptions in _ratingDetailsList)
            {
                // Dictionary.Add throws if two options map to the same short id.
                options.Add(CreateNPSStringId(npsOptions.DescriptionId.UITestID), npsOptions.Selected);
            }

            // The result is a JSON object that maps each short id to its selected flag.
            return JsonConvert.SerializeObject(options);
        }

        private string CreateNPSStringId(string value)
        {
            const string prefix = "NPSMultiSelect";
            // Collects every digit in the id, wherever it appears.
            var result = new string(value.Where(char.IsDigit).ToArray());
            var prefixIndex = value.LastIndexOf(prefix);
            // Picks the character right after the last NPSMultiSelect prefix; for example,
            // NPSMultiSelectDetractor10 gives 'D' plus the digits 10, so D10. Without the prefix
            // the index is -1 + 1, which selects the first character.
            var letterIndex = (prefixIndex >= 0) && (prefixIndex + prefix.Length < value.Length) ? prefixIndex + prefix.Length : prefixIndex + 1;
            return value.Substring(letterIndex, 1) + result;
        }

        private void IncrementShowCount()
        {
            // Once the cap is reached, neither the timestamp nor the count changes, so the 180-day
            // reset is measured from the last counted showing.
            if (ShowCount < MaxShowings)
            {
                WriteTimeStamp(DateTime.UtcNow);
                _persistenceManager.SetUserSetting("settings.npsscore.ShowCount", ShowCount + 1);
            }
        }

        private void WriteTimeStamp(DateTime timeStamp)
        {
            _persistenceManager.SetUserSetting("settings.npsscore.timestamp", timeStamp.ToString(CultureInfo.InvariantCulture));
        }

        private ScoreType SetUserScoreType()
        {
            if (ShowCount == 1)
            {
                return ScoreType.First;
            }

            if (ShowCount == MaxShowings)
            {
                return ScoreType.Second;
            }

            return ScoreType.None;
        }

        protected void ResetSettings(string baseKey)
        {
            // The wildcard lookup returns the matching settings; null means nothing matched, so
            // nothing is deleted.
            var foundResult = _persistenceManager.GetUserSettingsForStringWildCard(baseKey);
            if (foundResult == null) return;

            var settingsToDelete = foundResult.Select(s => s.Key);

            foreach (var id in settingsToDelete)
            {
                _persistenceManager.DeleteUserSetting(id);
            }
        }

        private void ResetNPS()
        {
            ResetNPSValues();
            // The store-rating state is reset together with the NPS settings when the 180-day
            // period has passed.
            _appRatingManager.ResetStoreRating();
        }
    }
}
