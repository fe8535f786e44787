/*
 * Decides which in-app tip to show next and keeps each tip's eligibility in step with the
 * connected hearing system, the platform, cloud availability and the available programs. Tip
 * descriptors from brand resources are merged into two persisted caches, functional and
 * motivational, and each item's Shown, Skipped, Configured, StartDay and UsedCount values drive
 * selection. Update rebuilds eligibility by first marking every item skipped and then letting a
 * chain of rule passes re-enable items. It runs on construction and when the hearing system, its
 * configuration or fitting, cloud availability or fitted id changes. GetNudgingMessage picks a due
 * item, and MarkNudgeItemAsShown and IncrementUseCount write progress back to the caches.
 */
using CyveZo.App.Model.Configuration;
using Gandalf.Classes;
using Gandalf.Home.SmartAdjust;
using Gandalf.Managers;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using Nito.AsyncEx;
using Plugin.Geofence;
using CyveZo.App.Common;
using CyveZo.App.Common.Extensions;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;
using CyveZo.App.Model.Extensions;
using CyveZo.App.Cloud;
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.Events;
using CyveZo.App.Tracking.Gandalf.Extensions;
using CyveZo.App.Tracking.Gandalf.Events;
using CyveZo.App.Persistence;
using Persistence;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using CyveZo.App.Tracking.Gandalf;
using Gandalf.Nudging;
using Newtonsoft.Json.Linq;
using Gandalf.Helpers;
using Gandalf.ViewModels.Nudging;
using Gandalf.Presenters;
using CyveZo.XPlatform.CloudCommonData;
using Resources;

namespace Gandalf.Nudging
{
    /// <summary>
    /// Also a view model, so it can be bound by views, while INudgingManager is the surface other
    /// components call to query and update tips.
    /// </summary>
    public class NudgingManager : MvxViewModel, INudgingManager
    {
        #region Fields
        private static readonly ILogger logger = LogProvider.LogManager.GetLogger<NudgingManager>();

        private readonly IPersistenceManager _persistenceManager;
        private readonly ISmartAdjustmentManager _smartManager;
        private readonly IProgramManager _programManager;
        private readonly IHearingModel _hearingModel;
        private readonly IChargingManager _chargingManager;
        private readonly ICloudManager _cloudManager;
        private readonly IAppInfo _appInfo;
        private readonly IFeatureFilterHelper _filterHelper;
        private readonly ITracker _tracker;
        private readonly IMvxNavigationService _navigationService;
        private readonly ConfigurationManager _config;

        /// <summary>
        /// The hearing system whose instrument and system events are currently subscribed;
        /// AdjustMixinAssets reads its Configuration to pick single-sided or two-sided text keys.
        /// </summary>
        private IHearingSystem _hearingSystem;

        /// <summary>
        /// Day thresholds written into StartDay by SetFunctionalNudgingIntervals and later compared
        /// with elapsed days in GetNudgingMessage. The Mixed pair applies to every level except
        /// ExpertLevel; the OnlyFunc values apply to ExpertLevel.
        /// </summary>
        private const int MixedNudgeDelayFirst = 10;
        private const int MixedNudgeDelayLast = 7;
        private const int OnlyFuncNudgeDelayFirst = 1;
        private const int OnlyFuncNudgeLongDelayLast = 4;
        private const int OnlyFuncNudgeShortDelayLast = 3;

        /// <summary>
        /// Starts as Unknown and is refreshed from the consent object in the constructor and on
        /// every CloudAvailabilityChanged; SetSkippedStatusOnAssistTab treats Unknown the same as
        /// None.
        /// </summary>
        private CloudAvailabilityInfo cloudAvailability = CloudAvailabilityInfo.Unknown;

        /// <summary>
        /// Each cache is created on first access through the NudgingFunctionalCache and
        /// NudgingMotivationalCache properties, and the same instance is reused from then on.
        /// </summary>
        private Lazy<NudgeFunctionalCache> nudgingFunctionalCacheLazy = new Lazy<NudgeFunctionalCache>(() => new NudgeFunctionalCache());
        private Lazy<NudgeMotivationalCache> nudgingMotivationalCacheLazy = new Lazy<NudgeMotivationalCache>(() => new NudgeMotivationalCache());
        #endregion

        #region Constructor
        public NudgingManager(IHearingModel hearingModel, IPersistenceManager persistenceManager, ConfigurationManager configurationManager, ICloudManager cloudManager, IChargingManager chargingManager, ISmartAdjustmentManager smartManager, IAppInfo appInfo, IProgramManager programManager, 
            IFeatureFilterHelper filterHelper, ITracker tracker, IMvxNavigationService navigationService)
        {
            _hearingModel = hearingModel ?? throw new ArgumentNullException(nameof(hearingModel));
            _config = configurationManager ?? throw new ArgumentNullException(nameof(configurationManager));
            _persistenceManager = persistenceManager ?? throw new ArgumentNullException(nameof(persistenceManager));            
            _smartManager = smartManager ?? throw new ArgumentNullException(nameof(smartManager));            
            _cloudManager = cloudManager ?? throw new ArgumentNullException(nameof(cloudManager));
            _chargingManager = chargingManager ?? throw new ArgumentNullException(nameof(chargingManager));
            _appInfo = appInfo ?? throw new ArgumentNullException(nameof(appInfo));
            _programManager = programManager ?? throw new ArgumentNullException(nameof(programManager));
            _filterHelper = filterHelper ?? throw new ArgumentNullException(nameof(filterHelper));
            _tracker = tracker ?? throw new ArgumentNullException(nameof(tracker));
            _navigationService = navigationService;

            // Subscribes to the current system before anything else so instrument and fitting
            // changes are seen from the start; later system swaps are handled by
            // OnCurrentHearingSystemChanged.
            AttachToHearingSystem(hearingModel.CurrentHearingSystem);
            hearingModel.CurrentHearingSystemChanged += OnCurrentHearingSystemChanged;

            // Merges the brand descriptor JSON with cached state, so descriptor fields are
            // refreshed while Shown, Skipped and UsedCount of known tips survive a restart.
            NudgeFunctionalInfo = LoadNudgingInfoList(NudgingFunctionalCache, Brand.nudgefunctionalinfo);
            NudgeMotivationallInfo = LoadNudgingInfoList(NudgingMotivationalCache, Brand.nudgemotivationalinfo);

            // Archive requests are not carried over between runs: any item still flagged
            // ShowFromArchive is cleared and persisted here.
            ResetShownFromArchives(NudgingFunctionalCache);
            ResetShownFromArchives(NudgingMotivationalCache);

            cloudManager.Consent.CloudAvailabilityChanged += (sender, e) =>
            {
                cloudAvailability = cloudManager.Consent.CloudAvailability;
                Update();
            };

            cloudAvailability = cloudManager.Consent.CloudAvailability;
            // SatisfyActivated and MixInSupported must be set before the first Update, because the
            // quick-button and Mixin rules read them.
            SetSatisfy(hearingModel.CurrentHearingSystem);
            SetMixinStatus(hearingModel.CurrentHearingSystem);
            Update();

            // The stored level is applied after Update; Update never touches StartDay, so the
            // intervals written here are the ones GetNudgingMessage sees.
            var level = (NudgingLevel)persistenceManager.GetUserSettingAsInt("settings.nudging.level");
            SetFunctionalNudgingIntervals(level);

            // Reports the stored level to tracking as the user's experience level dimension.
            tracker.CustomDimensionEvent().SetCustomDimension((int)level, UserDimension.ExperienceLevel);
        }        
        #endregion

        #region Properties
        /// <summary>
        /// Both lists are the caches' own Items collections, so changes made through the cache are
        /// visible here; ReloadItems replaces the references.
        /// </summary>
        public ObservableCollection<NudgeInformation> NudgeFunctionalInfo { get; private set; }
        public ObservableCollection<NudgeInformation> NudgeMotivationallInfo { get; private set; }

        public bool NudgingEnabled
        {
            get
            {
                return _persistenceManager.GetUserSettingAsBool("settings.nudging.status");
            }
            set
            {
                // Persistence and navigation happen only on a real change, but NudgingStateChanged
                // is raised on every assignment, including one that repeats the current value.
                if (_persistenceManager.GetUserSettingAsBool("settings.nudging.status") != value)
                {
                    _persistenceManager.SetUserSetting("settings.nudging.status", value);

                    var level = (NudgingLevel)_persistenceManager.GetUserSettingAsInt("settings.nudging.level");
                    if (value)
                    {
                        // Turning tips on with no level chosen opens the restart view; the
                        // navigation runs on the thread pool and its task is discarded, so the
                        // setter returns without waiting for it.
                        if (level == NudgingLevel.NoNudgingLevel)
                        {
                            _ = Task.Run(async ()
                                 => await _navigationService.Navigate<NudgingRestartViewModel>());
                        }
                    }
                    else
                    {
                        _persistenceManager.SetUserSetting("settings.nudging.level", -1); //Will initiate the select popup again when enabled in settings after nudgingtips.disabled               
                    }
                }
                OnNudgingStateChanged();
            }
        }
        
        public event EventHandler? NudgingStateChanged;

        private void OnNudgingStateChanged()
        {
            NudgingStateChanged.Raise(this, EventArgs.Empty);
        }

        public event EventHandler? NudgeResetCompleted;
        
        public event EventHandler<int>? NudgingDoneChanged;
        /// <summary>
        /// Forwards the tab index unchanged to NudgingDoneChanged subscribers.
        /// </summary>
        public void NudgingDoneSetTab(int tab)
        {
            NudgingDoneChanged?.Invoke(this, tab);
        }
 
        public bool SatisfyActivated { get; set; }

        public bool MixInSupported { get; set; }

        /// <summary>
        /// Exposed as the NudgingCache base type so the private helpers can treat both caches
        /// alike.
        /// </summary>
        protected NudgingCache NudgingFunctionalCache
        {
            get => nudgingFunctionalCacheLazy.Value;
        }

        protected NudgingCache NudgingMotivationalCache
        {
            get => nudgingMotivationalCacheLazy.Value;
        }

        /// <summary>
        /// True only when at least one instrument is connected and the instruments are not
        /// charging.
        /// </summary>
        public bool AnyConnectedHearingInstruments =>
            _hearingModel.CurrentHearingSystem.AnyConnectedHearingInstruments() && !_hearingModel.CurrentHearingSystem.IsHIsCharging();


        #endregion

        #region Methods
        /// <summary>
        /// Sets or clears the archive flag and persists it; a flagged item is returned first by
        /// GetNudgingMessage regardless of StartDay or level.
        /// </summary>
        public void ShowFromArchiveNudgeItem(NudgeInformation item, bool value)
        {
            item.ShowFromArchive = value;

            SaveNudgeItem(item);
        }

        /// <summary>
        /// A null item is ignored. Showing an item always clears its archive request so it is not
        /// offered again.
        /// </summary>
        public void MarkNudgeItemAsShown(NudgeInformation item)
        {
            if (item == null)
                return;

            if (item.ShowFromArchive)
                item.ShowFromArchive = false;

            item.Shown = true;

            // SaveNudgeItem locates the item by NudgeKey in the cache for its TipType, so the item
            // must already be present there.
            SaveNudgeItem(item);


            if (item.TipType == TipType.MotivationalTip) //Update StartDay on ignored or funct tip shown through restart/archives
            {
                // Only the first pending functional item is moved. Example: a motivational
                // StartDay of 7 and a pending functional StartDay of 10 leave the functional item
                // at 3; with a functional StartDay of 5 nothing changes, because 5 is below 7.
                var funcItem = NudgingFunctionalCache.Items.FirstOrDefault(x => x.Shown == false && x.Skipped == false);
                if (funcItem != null && funcItem.StartDay >= item.StartDay)
                {
                    funcItem.StartDay -= item.StartDay;
                    SaveNudgeItem(funcItem);
                }
            }
        }

        /// <summary>
        /// Empties both caches first, so all Shown, Skipped and UsedCount progress is lost and
        /// every tip is rebuilt fresh from the descriptors before eligibility is recomputed.
        /// </summary>
        public void ReloadItems()
        {
            ClearCache(NudgingFunctionalCache);
            ClearCache(NudgingMotivationalCache);
            NudgeFunctionalInfo = LoadNudgingInfoList(NudgingFunctionalCache, Brand.nudgefunctionalinfo);
            NudgeMotivationallInfo = LoadNudgingInfoList(NudgingMotivationalCache, Brand.nudgemotivationalinfo);

            Update();

            // Raised only after Update so listeners see the recomputed Skipped flags.
            NudgeResetCompleted.Raise(this);
        }

        /// <summary>
        /// NoNudgingLevel changes nothing, including StartDay values. Any other level rewrites
        /// functional intervals; ExpertLevel also marks every motivational tip skipped and saves
        /// before that.
        /// </summary>
        public void SetSkippedStatusOnMotivationalNudges(NudgingLevel nudginglevel)
        {
            if (nudginglevel == NudgingLevel.NoNudgingLevel)
                return;
            if (nudginglevel == NudgingLevel.ExpertLevel) //mark as skipped so start will account for archive or non archive functioanl tips
            {
                foreach (var item in NudgingMotivationalCache.Items)
                {
                    item.Skipped = true;
                }
                NudgingMotivationalCache.Save();
            }
            SetFunctionalNudgingIntervals(nudginglevel);
        }

        /// <summary>
        /// Only active items below their limit are counted; an item whose UseCountBeforeSkip is 0
        /// never matches and is never counted.
        /// </summary>
        public void IncrementUseCount(NudgeItem nudgeItem)
        {
            var items = NudgingFunctionalCache.Items.Where(x => x.NudgeItem == nudgeItem && x.Skipped == false && x.UsedCount < x.UseCountBeforeSkip);
            if (items != null && items.Any())
            {
                UpdateUseCount(items);
            }
        }

        /// <summary>
        /// Returns days since the stored nudge timestamp, scaled by the configured speed factor.
        /// With no factor configured it uses 1.0, and the factor is cast to long before
        /// multiplying, so 2.7 acts as 2. Example: a stamp two days old with factor 3 gives 6.
        /// </summary>
        public double GetElapsedTimeFromLastNudge()
        {
            DateTime time_delta;
            Double days_elapsed = 0;
            double speed = _config.Configuration.NudgingSpeedFactor ?? 1.0;

            if (_persistenceManager.GetUserSettingAsBool("settings.nudging.accelerated.mode"))
            {
               // MaxValue is at least every StartDay, so every unshown, unskipped item becomes due
               // at once.
               return double.MaxValue;  // force direct start of nudging
            }

            // read last nudging timestamp from persistence
            var key = "settings.nudging.time.stamp";
            String? sTimeStamp = _persistenceManager.GetUserSettingAsString(key);
            // An empty stored value means no timestamp has been written yet, and 0 days is
            // returned, so only items with StartDay 0 or less are due.
            if (sTimeStamp == "")
            {
                return days_elapsed;
            }
            else
            {
                // The stamp is parsed with the invariant culture and compared against
                // DateTime.UtcNow.
                time_delta = DateTime.Parse(sTimeStamp, CultureInfo.InvariantCulture);
                var elapsed = TimeSpan.FromTicks((DateTime.UtcNow.Ticks - time_delta.Ticks) * (long)speed);
                days_elapsed = elapsed.TotalDays;
            }
            return days_elapsed;
        }

        /// <summary>
        /// Priority is archived motivational, then archived functional, both even at
        /// NoNudgingLevel; then nothing for NoNudgingLevel; then the earliest due item across both
        /// caches.
        /// </summary>
        public NudgeInformation? GetNudgingMessage(NudgingLevel level)
        {
            NudgeInformation? nudgeFuncItem = null;
            NudgeInformation? nudgePersItem = null;
            NudgeInformation? nudgeItem = null;

            nudgePersItem = NudgingMotivationalCache.Items.FirstOrDefault(x => x.ShowFromArchive);
            if (nudgePersItem != null)
                return nudgePersItem;

            nudgeItem = NudgingFunctionalCache.Items.FirstOrDefault(x => x.ShowFromArchive);
            if (nudgeItem != null)
                return nudgeItem;

            if (level == NudgingLevel.NoNudgingLevel)
                return null;

            double days_elapsed = GetElapsedTimeFromLastNudge();

            // ExpertLevel draws only from functional tips; motivational ones are never considered
            // automatically at that level.
            if (level != NudgingLevel.ExpertLevel)
                nudgePersItem = NudgingMotivationalCache.Items.FirstOrDefault(x => x.Shown == false && x.Skipped == false && x.StartDay <= days_elapsed);

            nudgeFuncItem = NudgingFunctionalCache.Items.FirstOrDefault(x => x.Shown == false && x.Skipped == false && x.StartDay <= days_elapsed);

            // On a tie the functional item wins. Example: functional StartDay 3 and motivational
            // StartDay 3, both due, return the functional item; functional 7 against motivational
            // 3 returns the motivational one.
            if (nudgePersItem == null)
                nudgeItem = nudgeFuncItem;
            else if (nudgeFuncItem == null)
                nudgeItem = nudgePersItem;
            else
                nudgeItem = (nudgeFuncItem.StartDay <= nudgePersItem.StartDay) ? nudgeFuncItem : nudgePersItem;

            // An item that is not featured for this build is marked Shown so the next call moves
            // past it, and null is returned for this call; the flag is persisted only when the
            // cache is next saved.
            if (nudgeItem != null && !_filterHelper.IsItemFeatured(nudgeItem))
            {
                nudgeItem.Shown = true;
                return null;

            }
            return nudgeItem;
        }
        #endregion

        #region Private
        /// <summary>
        /// Moves all subscriptions to the new system before recomputing the flags from it, so
        /// events from the old system no longer trigger Update.
        /// </summary>
        private void OnCurrentHearingSystemChanged(IHearingSystem oldHearingSystem, IHearingSystem newHearingSystem)
        {
            DetachFromHearingSystem(oldHearingSystem);
            AttachToHearingSystem(newHearingSystem);

            SetSatisfy(newHearingSystem);
            SetMixinStatus(newHearingSystem);
            
            Update();
        }

        private void SetSatisfy(IHearingSystem hearingSystem)
        {
            var hi = hearingSystem.GetHearingInstrumentWithBestAvailableState();
            // Treated as activated when the best-state instrument is not in use, as well as when
            // it reports Satisfy active.
            SatisfyActivated = !hi.InUse || hi.SatisfyActivated;
        }
        private void SetMixinStatus(IHearingSystem hearingSystem)
        {
            // MixIn is supported exactly when RunningOnDroid is false; the hearing system argument
            // is not used.
            MixInSupported = !_hearingModel.RunningOnDroid;
        }

        /// <summary>
        /// Must be paired with DetachFromHearingSystem on the same system, otherwise handlers stay
        /// subscribed to an old system.
        /// </summary>
        private void AttachToHearingSystem(IHearingSystem newHearingSystem)
        {
            _hearingSystem = newHearingSystem;
            _hearingSystem.Left.PropertyChanged += OnHearingModelPropertyChanged;
            _hearingSystem.Right.PropertyChanged += OnHearingModelPropertyChanged;
            _hearingSystem.HearingSystemConfigurationChanged += OnHearingSystemConfigurationChanged;
            _hearingSystem.HearingSystemFittingChanged += OnHearingSystemFittingChanged;
        }

        private void DetachFromHearingSystem(IHearingSystem? oldHearingSystem)
        {
            oldHearingSystem.Left.PropertyChanged -= OnHearingModelPropertyChanged;
            oldHearingSystem.Right.PropertyChanged -= OnHearingModelPropertyChanged;
            oldHearingSystem.HearingSystemConfigurationChanged -= OnHearingSystemConfigurationChanged;
            oldHearingSystem.HearingSystemFittingChanged -= OnHearingSystemFittingChanged;
        }

        private void OnHearingSystemConfigurationChanged(HearingSystemConfiguration hearingSystemConfiguration)
        {
            // Incomplete configurations are ignored so flags are not recomputed while the system
            // is still being set up.
            if (hearingSystemConfiguration != HearingSystemConfiguration.Incomplete)
            {
                Update();
            }
        }

        private void OnHearingSystemFittingChanged()
        {
            Update();
        }

        private void OnHearingModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            var hi = sender as IHearingInstrument;

            //Update changed in satisfy enabled/disabled from a global fitting or acoustic event box
            
            if (e.PropertyName == PropertyUtility.GetPropertyName(() => hi!.SatisfyActivated))
            {
                // A Satisfy toggle only reruns the quick-button rule, not the full Update.
                if (SatisfyActivated != hi!.SatisfyActivated) 
                {
                    SatisfyActivated = hi.SatisfyActivated;
                    SetSkippedStatusOnQuickButtons();
                }
            }

            // Demo mode should not influence nudgingtips unless active via a setting in backoffice settings
            if (!_persistenceManager.GetUserSettingAsBool("settings.nudging.in.demo.mode") && DemoModeHelper.IsInDemoMode) return;
         
            // Only a State change while every instrument is connected is considered; the fitted id
            // of the instrument that raised the event is compared with the stored one.
            if (e.PropertyName == PropertyUtility.GetPropertyName(() => hi!.State) && 
                _hearingModel.CurrentHearingSystem.HearingSystemFullyConnected()) /* all HIs are connected */
            {
                var sLastFittedId = _persistenceManager.GetUserSettingAsString("settings.nudging.last.fitted.id");

                // First full connection stores the fitted id, flushes it, and recomputes the
                // flags.
                if (sLastFittedId == "")
                {
                    _persistenceManager.SetUserSetting("settings.nudging.last.fitted.id", hi!.LastFittedId.ToString());
                    _persistenceManager.FlushUserSettings();
                    Update();
                }
                else
                {
                    // A different fitted id means a new fitting: the flags are recomputed, then
                    // the new id is stored.
                    if (sLastFittedId != hi!.LastFittedId.ToString()) 
                    {                       
                        Update();
                        _persistenceManager.SetUserSetting("settings.nudging.last.fitted.id", hi.LastFittedId.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Empties the items and persists the empty state.
        /// </summary>
        private void ClearCache(NudgingCache cache)
        {
            cache.Items.Clear();
            cache.Save();
        }

        private  ObservableCollection<NudgeInformation> LoadNudgingInfoList(NudgingCache cache, string list)
        {
            // Deserializes the brand JSON into descriptors and delegates to the merging overload.
            var descList = (ObservableCollection<NudgeDescriptor>?)JsonConvert.DeserializeObject(list, typeof(ObservableCollection<NudgeDescriptor>));

            return LoadNudgingInfoList(cache, descList);
        }

        private ObservableCollection<NudgeInformation> LoadNudgingInfoList(NudgingCache cache, ObservableCollection<NudgeDescriptor> jsonlist)
        {
            if (cache == null)
                throw new ArgumentNullException(nameof(cache));
            try
            {
                // An existing cached item matches when either NudgeKey or NudgeKeyHeader equals
                // the descriptor's; the first match gets the descriptor fields and keeps its
                // progress, and unmatched descriptors become new items.
                var list = jsonlist.Select(i =>
                {
                    var item = cache.Items.FirstOrDefault(x => x.NudgeKey == i.NudgeKey || x.NudgeKeyHeader == i.NudgeKeyHeader);
                    if (item != null)
                    {
                        UpdateItem(item, i);
                        return item;
                    }
                    else
                        return new NudgeInformation(i);

                }).ToList();

                // The merged list is handed to Reload and saved, and the method returns the
                // cache's own Items collection.
                cache.Reload(list);
                cache.Save();

                return cache.Items;
            }
            catch (Exception ex)
            {
                // On any failure, including null descriptors, the cache is cleared and the merge
                // is run again; an exception from that call is logged and rethrown wrapped with
                // the original failure.
                try
                {
                    logger.Warn(ex, "We need to cleanup the Cache and start over again");
                    ClearCache(cache);
                    return LoadNudgingInfoList(cache, jsonlist);
                }
                catch (Exception ex2)
                {
                    var message ="Deserilization crashed - has the NudgeInformation class or the json file been changed ??";
                    logger.Error(ex, message);
                    throw new Exception(message, ex2);
                }
            }
        }

        /// <summary>
        /// Chooses streaming text keys. Left or Right configurations use the Single keys. Below
        /// major version 11 the OldOS body is used, and from 13 the IOS13 body overrides. Example:
        /// version 12 with both sides gives NudgingMotivationalBodyStreamingRouting.
        /// </summary>
        private void AdjustMixinAssets(NudgeInformation info)
        {
            var version = _appInfo.PlatformVersion.Major;

            if (_hearingSystem.Configuration == HearingSystemConfiguration.Left || _hearingSystem.Configuration == HearingSystemConfiguration.Right)
            {
                info.NudgeKeyHeader = "HelpChapterTitleStreamingSingle";
                info.NudgeKey = version < 11 ? "NudgingMotivationalBodyStreamingRoutingOldOSSingle" : "NudgingMotivationalBodyStreamingRoutingSingle";
                if (version >= 13)
                    info.NudgeKey = "NudgingMotivationalBodyStreamingRoutingSingleIOS13";
            }
            else
            {
                info.NudgeKeyHeader = "HelpChapterTitleStreaming";
                info.NudgeKey = version < 11 ? "NudgingMotivationalBodyStreamingRoutingOldOS" : "NudgingMotivationalBodyStreamingRouting";
                if (version >= 13)
                    info.NudgeKey = "NudgingMotivationalBodyStreamingRoutingIOS13";
            }
        }

        /// <summary>
        /// Copies only descriptor-defined fields; Shown, Skipped, Configured, UsedCount and
        /// ShowFromArchive stay as they were.
        /// </summary>
        private void UpdateItem(NudgeInformation info, NudgeDescriptor desc)
        {
            info.NudgeKeyHeader = desc.NudgeKeyHeader;
            info.NudgeKey = desc.NudgeKey;
            info.NudgeImage = desc.NudgeImage;
            info.TipType = desc.TipType;
            info.NudgeItem = desc.NudgeItem;
            info.StartDay = desc.StartDay;
            info.EnvironmentID = desc.EnvironmentID;
            info.Satisfy = desc.Satisfy;
            info.UseCountBeforeSkip = desc.UseCountBeforeSkip;
            info.GuidingTipGroup = desc.GuidingTipGroup;
        }

        private void SaveNudgeItem(NudgeInformation item)
        {
            // The target cache follows the TipType: FunctionalTip goes to the functional cache and
            // every other type to the motivational one.
            var cache = item.TipType == TipType.FunctionalTip ? NudgingFunctionalCache : NudgingMotivationalCache;
            var oldItem = cache.Items.FirstOrDefault(x => x.NudgeKey == item.NudgeKey);
            var index = cache.Items.IndexOf(oldItem);
            cache.Items[index] = item;
            cache.Save();
        }

        private void ResetShownFromArchives(NudgingCache cache)
        {
            foreach (var item in cache.Items)
            {
                item.ShowFromArchive = false;
            }
            cache.Save();
        }

        private void ResetNudgeItems()
        {
            ResetNudgeItems(NudgingFunctionalCache);
            ResetNudgeItems(NudgingMotivationalCache);

        }
        private void ResetNudgeItems(NudgingCache cache)
        {
            foreach (var item in cache.Items)
            {
                item.Skipped = true;
                item.Configured = false;
            }
            cache.Save();

        }

        /// <summary>
        /// Order matters: ResetNudgeItems first marks every item skipped and unconfigured, then
        /// each rule re-enables what applies. The quick-button pass runs last and can override a
        /// program item it matches.
        /// </summary>
        private void Update()
        {
            ResetNudgeItems();
            SetSkippedStatusOnMotivationalItems();
            SetSkippedStatusOnPermanentItems();
            SetSkippedStatusOnPrograms();
            SetSkippedStatusOnAssistTab();
            SetSkippedStatusOnQuickButtons();
          
        }

        private void SetSkippedStatusOnAssistTab()
        {
            // Demo mode enables the item whatever the cloud state; otherwise it is enabled only
            // when cloud availability is neither None nor Unknown.
            var item = NudgingFunctionalCache.Items.FirstOrDefault(x => x.NudgeItem == NudgeItem.AssistAndRemoteTab);

            if (item != null)
            {
                if (DemoModeHelper.IsInDemoMode)
                {
                    item.Configured = true;
                    item.Skipped = false;
                }
                else if (cloudAvailability == CloudAvailabilityInfo.None || cloudAvailability == CloudAvailabilityInfo.Unknown)
                {
                    item.Configured = false;
                    item.Skipped = true;
                }
                else
                {
                    item.Configured = true;
                    item.Skipped = false;
                }
                NudgingFunctionalCache.Save();
            }
        }

        private void SetSkippedStatusOnMotivationalItems()
        {
            // Rechargeable and non-rechargeable battery tips are mutually exclusive: exactly one
            // of them is enabled, chosen by BatteryChargingSupported.
            var batterySupported = _chargingManager.BatteryChargingSupported;
            foreach (var item in NudgingMotivationalCache.Items)
            {
                var nudgeItem = item.NudgeItem;
                switch (nudgeItem)
                {
                    case NudgeItem.Mixin:
                        item.Skipped = !MixInSupported;
                        item.Configured = MixInSupported;
                        // Text keys are adjusted only when RunningOnDroid is false, which is also
                        // the only case where Mixin is enabled.
                        if(!_hearingModel.RunningOnDroid)
                            AdjustMixinAssets(item);
                        break;
                    case NudgeItem.NonRechargeableBatteryPresent:
                        item.Skipped = batterySupported;
                        item.Configured = !batterySupported;
                        break;
                    case NudgeItem.RechargeableBatteryPresent:
                        item.Skipped = !batterySupported;
                        item.Configured = batterySupported;                                               
                        break;
                    default:
                        item.Skipped = false;
                        item.Configured = true;
                        break;
                }
            }
            NudgingMotivationalCache.Save();
        }

        private void SetSkippedStatusOnPermanentItems()
        {
            foreach (var item in NudgingFunctionalCache.Items)
            {
                // These three tips are enabled whatever the hearing system or programs.
                if (item.NudgeItem == NudgeItem.ProgramOverViewThumb || item.NudgeItem == NudgeItem.SoundEnhancer || item.NudgeItem == NudgeItem.TopCaroussel)
                {
                    item.Skipped = false;
                    item.Configured = true;
                }
                if (item.NudgeItem == NudgeItem.Cards) //only validate cards vs num availble programs
                {
                    // Only exactly one available program disables the cards tip. Example: 1
                    // program gives skipped; 0 or 3 programs give enabled.
                    var multiPrograms = _programManager.AvailableProgramDefinitions.Count() == 1 ? false : true;
                    item.Skipped = !multiPrograms;
                    item.Configured = multiPrograms;
                }
            }
            NudgingFunctionalCache.Save();
        }

        private void SetSkippedStatusOnPrograms()
        {
            foreach (var progInfo in _programManager.AvailableProgramDefinitions)
            {
                // ToArray snapshots the matches because assigning through the Items indexer
                // changes the collection, which would break a live enumeration of it.
                foreach(var item in NudgingFunctionalCache.Items.Where(x => x.EnvironmentID == progInfo.EnvironmentId).ToArray())
                {
                    if (item != null)
                    {
                        var index = NudgingFunctionalCache.Items.IndexOf(item);
                        item.Skipped = false;
                        item.Configured = true;
                        NudgingFunctionalCache.Items[index] = item;
                    }
                }
            }
            NudgingFunctionalCache.Save();
        }

        private void SetSkippedStatusOnQuickButtons()
        {
              foreach (var progInfo in _programManager.AvailableProgramDefinitions)
            {
                // Functional items whose numeric NudgeItem equals an adjustment's NudgeItem are
                // the quick-button tips of that program.
                var adjustments = _smartManager.GetAdjustmentFromEnvironment(progInfo.Index, (int)progInfo.EnvironmentId);

                foreach (var a in adjustments.Adjustments)
                {
                    foreach (var item in NudgingFunctionalCache.Items.Where(x => Convert.ToInt32(x.NudgeItem) == a.NudgeItem).ToArray())
                    {
                        if(item != null)
                        {
                            var index = NudgingFunctionalCache.Items.IndexOf(item);
                            // Quick-button tips are active only while Satisfy is off:
                            // SatisfyActivated true skips them, false enables them.
                            if (item.Skipped != SatisfyActivated)
                            {
                                item.Skipped = SatisfyActivated; //If SA==true - skip quickguide / no quickguide avail (SA eq custom program) reverse also (!)
                                item.Configured = !SatisfyActivated;
                                NudgingFunctionalCache.Items[index] = item;
                            }
                        }
                    }                    
                }
 
            }
            // The catch-all quick-button tip follows the same Satisfy rule even when no program
            // adjustment matches it.
            var quickButtonsAll = NudgingFunctionalCache.Items.FirstOrDefault(x => x.NudgeItem == NudgeItem.QuickButtonsAll);            
            if (quickButtonsAll != null)
            {
                var index = NudgingFunctionalCache.Items.IndexOf(quickButtonsAll);
                quickButtonsAll.Skipped = SatisfyActivated;
                quickButtonsAll.Configured = !SatisfyActivated;
                NudgingFunctionalCache.Items[index] = quickButtonsAll; 
            }

            NudgingFunctionalCache.Save();
        }

        /// <summary>
        /// Rewrites every functional StartDay by list position. Example for ExpertLevel with five
        /// items: 1, 3, 4, 3, 4 (odd positions 3, even positions 4); any other level gives 10, 7,
        /// 7, 7, 7.
        /// </summary>
        private void SetFunctionalNudgingIntervals(NudgingLevel level)
        {
            if (level == NudgingLevel.NoNudgingLevel)
                return;
            int startday = 0;
            for (int i = 0; i < NudgingFunctionalCache.Items.Count; i++)
            {
                if (i == 0)
                {
                    /* first item get this      */
                    startday = (level == NudgingLevel.ExpertLevel) ? OnlyFuncNudgeDelayFirst : MixedNudgeDelayFirst;
                }
                else
                {
                    /* every following items get this   */
                    var num = (i % 2 == 0) ? OnlyFuncNudgeLongDelayLast : OnlyFuncNudgeShortDelayLast;
                    startday = (level == NudgingLevel.ExpertLevel) ? num : MixedNudgeDelayLast;
                }
                NudgingFunctionalCache.Items[i].StartDay = startday;
            }
            NudgingFunctionalCache.Save();
        }
        #endregion

        #region Refactor
        /// <summary>
        /// Counts uses of the functional tips tied to an environment id, with the same filter as
        /// the NudgeItem overload.
        /// </summary>
        public void IncrementUseCount(uint environmentID)
        {
            var items = NudgingFunctionalCache.Items.Where(x => x.EnvironmentID == environmentID && x.Skipped == false && x.UsedCount < x.UseCountBeforeSkip);
            if (items != null && items.Any())
            {
                UpdateUseCount(items);
            }
        }

        /// <summary>
        /// Example: UseCountBeforeSkip 3 and UsedCount 2 goes to 3 and the item becomes skipped, so
        /// it is neither shown nor counted again.
        /// </summary>
        private void UpdateUseCount(IEnumerable<NudgeInformation> items)
        {
            foreach (var item in items)
            {
                item.UsedCount += 1;
                if (item.UsedCount >= item.UseCountBeforeSkip)
                {
                    item.Skipped = true;
                }
            }
            NudgingFunctionalCache.Save();
        }
        #endregion
    }
}
