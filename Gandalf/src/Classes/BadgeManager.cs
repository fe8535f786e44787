using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Persistence;
using CyveZo.App.Common.Extensions;
using CyveZo.App.Model;

namespace Gandalf.Classes
{
    /// <inheritdoc cref="IBadgeManager"/>
    public class BadgeManager : IBadgeManager, IDisposable
    {
        /// <summary>
        /// Key for cloud push notification badge in <see cref="IBadgeManager.GetMyBrandNameTotal()"/> MyBrandName total
        /// </summary>
        public const string CloudUpdatesAndRequests = "CloudUpdatesAndRequests";

        /// <summary>
        /// Key for RFT push notification badge in <see cref="IBadgeManager.GetMyBrandNameTotal()"/> MyBrandName total
        /// </summary>
        public const string RftPushCountKey = "RftPushCountKey";

        /// <summary>
        /// Key for RFU push notification badge in <see cref="IBadgeManager.GetMyBrandNameTotal()"/> MyBrandName total
        /// </summary>
        public const string RfuPushCountKey = "RfuPushCountKey";

        /// <summary>
        /// Key for RfuPushDemo push notification badge in <see cref="IBadgeManager.GetMyBrandNameTotal()"/> MyBrandName total
        /// </summary>
        public const string RfuPushDemoCountKey = "RfuPushDemoCountKey";

        /// <summary>
        /// Key for RFT Rating push notification badge in <see cref="IBadgeManager.GetMyBrandNameTotal()"/> MyBrandName total
        /// </summary>
        public const string RftRatingPushCountKey = "RftRatingPushCountKey";

        /// <summary>
        /// Key for RFT Rating Demo push notification badge in <see cref="IBadgeManager.GetMyBrandNameTotal()"/> MyBrandName total
        /// </summary>
        public const string RftRatingDemoCountKey = "RftRatingDemoCountKey";

        /// <summary>
        /// Key for Consent hasn't been updated notification badge in <see cref="IBadgeManager.GetMyBrandNameTotal()"/> MyBrandName total
        /// </summary>
        public const string ConsentCountKey = "ConsentCountKey";

        /// <summary>
        /// Key for Permissions not found notification badge in <see cref="IBadgeManager.GetMyBrandNameTotal()"/> MyBrandName total
        /// </summary>
        public const string VoipPermissionsCountKey = "PermissionsCountKey";

        /// <summary>
        /// Key for locationPermissions notification badge in <see cref="IBadgeManager.GetMyBrandNameTotal()"/> MyBrandName total. The CategoryTilesMenuView will NOT reset the badge when viewed as a new Push (RFT or RFU)
        /// .. message might be available. The persistent location permissions has not changed.
        /// </summary>
        public const string LocationPermissionsCountKey = "LocationPermissionsCountKey";

        /// <summary>
        /// Key for DirectAudioStreaming notification badge in <see cref="IBadgeManager.GetMyBrandNameTotal()"/> MyBrandName total.
        /// </summary>
        public const string DirectAudioStreamingCountKey = "DirectAudioStreamingCountKey";
        
        /// <summary>
        /// Key for LearnCategoryGuideAndFitPic notification <see cref="IBadgeManager.GetMyBrandNameTotal()"/> MyBrandName total.
        /// </summary>
        public const string PersonalLearningMenuFitPicCountKey = "PersonalLearningMenuFitPicCountKey";

        /// <summary>
        /// Badge counts are saved as a flat JSON object that maps each key to its count.
        /// </summary>
        private const string Filename = "NotificationsManager.json";

        /// <summary>
        /// Only keys with a nonzero count are stored, because Update removes a key when its count
        /// is set to 0.
        /// </summary>
        private readonly ConcurrentDictionary<string, int> _countsDictionary;
        private readonly IPersistenceManager _persistenceManager;
        private readonly IFileSystemAdapter _fileSystemAdapter;
        private readonly IHearingModel _hearingModel;
        /// <summary>
        /// Consent badges are cleared 14 days after the stored app start time.
        /// </summary>
        private TimeSpan Interval { get; set; } = TimeSpan.FromDays(14);

        /// <summary>
        /// The demo key list swaps the RFU and RFT rating keys for their demo versions. Every other
        /// key is in both lists.
        /// </summary>
        private static readonly string[] MyBrandNameKeys = new[] { CloudUpdatesAndRequests, RftPushCountKey, ConsentCountKey, RfuPushCountKey, RftRatingPushCountKey, VoipPermissionsCountKey, LocationPermissionsCountKey, DirectAudioStreamingCountKey, PersonalLearningMenuFitPicCountKey };
        private static readonly string[] MyBrandNameDemoKeys = new[] { CloudUpdatesAndRequests, RftPushCountKey, ConsentCountKey, RfuPushDemoCountKey, RftRatingDemoCountKey, VoipPermissionsCountKey, LocationPermissionsCountKey, DirectAudioStreamingCountKey, PersonalLearningMenuFitPicCountKey };

        /// <summary>
        /// </summary>
        /// <returns>sum of all counts</returns>
        public int GetTotal()
        {
            // This sums every stored key, including keys that are in neither brand list.
            return _countsDictionary.Sum(kv => kv.Value);
        }

        /// <summary>
        /// </summary>
        /// <returns>value corresponding to parameter key, 0 if key was not found</returns>
        public int GetTotal(string key)
        {
            if (_countsDictionary.TryGetValue(key, out var value))
            {
                return value;
            }

            return 0;
        }

        /// <inheritdoc />
        public int GetMyBrandNameTotal()
        {
            // Which key list is used depends on the current demo mode, which is why a DemoMode
            // change raises TotalChanged.
            var myKeys = _hearingModel.DemoMode ? MyBrandNameDemoKeys : MyBrandNameKeys ;

            return _countsDictionary.Where(kv => myKeys.Contains(kv.Key)).Sum(kv => kv.Value);
        }

        /// <summary>
        /// </summary>
        /// <param name="persistenceManager">persistence for other data,</param>
        /// <param name="fileSystemAdapter">file system</param>
        /// <param name="hearingModel">hearing model</param>
        public BadgeManager(IPersistenceManager persistenceManager, IFileSystemAdapter fileSystemAdapter, IHearingModel hearingModel)
        {
            _persistenceManager = persistenceManager ?? throw new ArgumentNullException(nameof(persistenceManager));
            _fileSystemAdapter = fileSystemAdapter ?? throw new ArgumentNullException(nameof(fileSystemAdapter));
            _hearingModel = hearingModel ?? throw new ArgumentNullException(nameof(hearingModel));
            _countsDictionary = Load();
            // Dispose unhooks this handler. Without it, the hearing model keeps this instance
            // alive.
            _hearingModel.PropertyChanged += PropertyChanged;
        }

        #region IDisposable

        /// <summary>
        /// Destructor
        /// </summary>
        ~BadgeManager()
        {
            Dispose(false);
        }

        /// <summary>
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // The finalizer path skips unsubscribing, because the hearing model may already be
            // finalized then.
            if (disposing)
            {
                _hearingModel.PropertyChanged -= PropertyChanged;
            }
        }

        #endregion

        /// <inheritdoc cref="IBadgeManager"/>
        /// <exception cref="ArgumentNullException">The <paramref name="key"/> is null or white space</exception>
        /// <exception cref="ArgumentOutOfRangeException">The <paramref name="count"/> is negative</exception>
        public void SetCount(int count, string key)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }

            if (count < 0)
            {
                throw new ArgumentOutOfRangeException(nameof(count), count, "Count must be 0 or higher");
            }

            // TotalChanged is raised only when a stored value actually changes. Setting the same
            // count twice raises it once.
            if (Update(key, count))
            {
                TotalChanged.Raise(this);
            }
        } 

        /// <summary>
        /// Save to file
        /// </summary>
        public void Save()
        {
            // The counts are copied to a plain Dictionary so the JSON is a simple key-value
            // object.
            var dictionary = _countsDictionary.ToDictionary(kv => kv.Key, kv => kv.Value);
            _fileSystemAdapter.WriteText(Filename, JsonConvert.SerializeObject(dictionary));
        }

        /// <inheritdoc cref="IBadgeManager"/>
        public void SyncMyBrandNameTotal()
        {
            SyncConsentGracePeriod();
        }

        /// <inheritdoc/>
        public event EventHandler TotalChanged;

        private void PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender == _hearingModel && e.PropertyName == "DemoMode")
            {
                TotalChanged.Raise(this);
            }
        }

        private ConcurrentDictionary<string, int> Load()
        {
            var text = _fileSystemAdapter.ReadText(Filename);
            if (string.IsNullOrEmpty(text))
            {
                return new ConcurrentDictionary<string, int>();
            }

            try
            {
                // JSON null gives a null dictionary here, and that throws inside the try. A
                // corrupt or null file therefore yields empty counts.
                var dictionary = JsonConvert.DeserializeObject<Dictionary<string, int>>(text);
                return new ConcurrentDictionary<string, int>(dictionary);
            }
            catch (Exception)
            {
                return new ConcurrentDictionary<string, int>();
            }
        }

        private bool Update(string key, int count)
        {
            if (count == 0)
            {
                // A count of 0 removes the key. The result is a change only if the key was
                // present.
                return _countsDictionary.TryRemove(key, out var _);
            }

            bool changed = true;
            // A newly added key counts as a change. An update counts as one only when the value
            // differs.
            _countsDictionary.AddOrUpdate(key, count, (k, v) =>
            {
                changed = v != count;
                return count;
            });
            return changed;
        }

        private void SyncConsentGracePeriod()
        {
            if (GetTotal(ConsentCountKey) > 0 && GracePeriodHasExpired(DateTime.UtcNow))
            {
                SetCount(0, ConsentCountKey);
            }
        }

        private bool GracePeriodHasExpired(DateTime currentUtcTime)
        {
            // With no stored start time this is MinValue plus 14 days, which has already passed,
            // so the consent badge is cleared.
            return currentUtcTime > UtcStartTime + Interval;
        }

        private DateTime UtcStartTime
        {
            get
            {
                var startTimeString = _persistenceManager.GetUserSettingAsString("Gandalf.Consent.ConsentRule.AppUtcStartTimeKey");
                if (string.IsNullOrEmpty(startTimeString))
                {
                    return DateTime.MinValue;
                }

                // Parsing uses the invariant culture. A malformed stored value throws
                // FormatException here.
                return DateTime.Parse(startTimeString, CultureInfo.InvariantCulture);
            }
        }
    }
}
