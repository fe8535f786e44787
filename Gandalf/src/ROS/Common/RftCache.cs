/*
 * Keeps RFT update items in a JSON file and, in a second file, a dictionary of rollback records
 * keyed by hearing-instrument id. The constructor derives the rollback file name from the item
 * file name, loads the items and then the rollback data; Save writes both files. ActiveItems
 * narrows the list to at most one item: the first in demo mode, otherwise nothing when ROS is
 * unavailable, or else the newest item whose left and right instrument ids match the current
 * registration. The demo subclass uses its own files and seeds one demo item with a rollback
 * record when it loads empty.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Gandalf.Classes;
using Newtonsoft.Json;
using CyveZo.App.Cloud;
using HearingInstrumentInfo = CyveZo.App.Cloud.HearingInstrumentInfo;

namespace Gandalf.ROS.Common
{
    public class RftCache : AbstractItemCache<HIUpdateItemViewModel>
    {
        private const string LocalDataFileName = "RftItemCache.json";
        private const string RollbackDataFileName = "RftRollbackData.json";
        private readonly string _rollbackFileName;

        public RftCache()
            : this(LocalDataFileName)
        {
        }

        protected RftCache(string filename)
            : base(filename)
        {
            // The default name maps to "RftRollbackData.json"; "DemoRftItemCache.json" maps to
            // "DemoRftItemCacheRftRollbackData.json".
            _rollbackFileName = filename == LocalDataFileName
                ? RollbackDataFileName
                : filename.Replace(".json", string.Empty) + RollbackDataFileName;
            // Load is virtual and runs before a subclass constructor body. DemoRftCache's override
            // can already fill RollBackInfo through the indexer, which is why the file is read
            // only when it is still null.
            Items = Load();
            if (RollBackInfo == null)
            {
                RollBackInfo = LoadRollBackInfo(_rollbackFileName);
            }
        }


        /// <summary>
        /// Single throws when no item, or more than one item, has this RFT id.
        /// </summary>
        public HIUpdateItemViewModel GetByRftId(string rftId)
        {
            return Items.Single(x => x.RFXInfo.RFTID == rftId);
        }

        /// <summary>
        /// Two items count as the same when their RFT ids are equal; two null ids also compare
        /// equal under ==.
        /// </summary>
        protected override bool AreSameIdentity(HIUpdateItemViewModel a, HIUpdateItemViewModel b)
        {
            return a.RFXInfo.RFTID == b.RFXInfo.RFTID;
        }

        /// <summary>
        /// The getter returns null for an unknown id or a missing dictionary. The setter creates
        /// the dictionary on demand and overwrites an existing entry. Changes reach disk only on
        /// Save.
        /// </summary>
        public RftRollBackInfo this[string hiId]
        {
            get
            {
                RftRollBackInfo result;
                return (RollBackInfo != null && RollBackInfo.TryGetValue(hiId, out result)) ? result : null;
            }
            set
            {
                if (RollBackInfo == null)
                {
                    RollBackInfo = new Dictionary<string, RftRollBackInfo>();
                }
                RollBackInfo[hiId] = value;
            }
        }

        /// <summary>
        /// Yields nothing while the dictionary is null.
        /// </summary>
        public IEnumerable<RftRollBackInfo> RollbackInfos
        {
            get
            {
                if (RollBackInfo != null)
                {
                    foreach (var info in RollBackInfo.Values)
                    {
                        yield return info;
                    }
                }
            }
        }

        public IEnumerable<HIUpdateItemViewModel> ActiveItems
        {
            get
            {
                if (DemoModeHelper.IsInDemoMode)
                {
                    return Items.Take(1); //only take the first as we only support 1 product per demo
                }
                else
                {
                    // When ROS is reported unavailable, the list is empty.
                    if (ROSCacheHelper.CloudManager.Consent.CloudAvailability.IsRosAvailable == false)
                    {
                        return Enumerable.Empty<HIUpdateItemViewModel>();
                    }
                    // Ids are compared as strings through null-propagation, so an item whose left
                    // id is null matches a registration without a left instrument. Example: among
                    // three matching items, only the one with the latest ReceivedDate is returned.
                    return Items
                        .Where(x => x.RFXInfo?.HiLeft?.HIIDAsString == ROSCacheHelper.CloudManager.CurrentRegistrationInfo.HILeftInfo?.HIIDAsString
                                    && x.RFXInfo?.HiRight?.HIIDAsString == ROSCacheHelper.CloudManager.CurrentRegistrationInfo.HIRightInfo?.HIIDAsString)
                        .OrderByDescending(x => x.ReceivedDate)
                        .Take(1);                   //only take the last RFT
                }
            }
        }

        private Dictionary<string, RftRollBackInfo> RollBackInfo { get; set; }

        /// <summary>
        /// Items are written by the base class first, then the rollback dictionary to its own file.
        /// </summary>
        public override void Save()
        {
            base.Save();
            FileSystemAdapter.WriteText(_rollbackFileName, JsonConvert.SerializeObject(RollBackInfo));
        }

        /// <summary>
        /// Null or empty file text gives an empty dictionary rather than null.
        /// </summary>
        private Dictionary<string, RftRollBackInfo> LoadRollBackInfo(string filename)
        {
            Dictionary<string, RftRollBackInfo> result;
            var text = FileSystemAdapter.ReadText(filename);
            if (!string.IsNullOrEmpty(text))
            {
                result = JsonConvert.DeserializeObject<Dictionary<string, RftRollBackInfo>>(text);
            }
            else
            {
                result = new Dictionary<string, RftRollBackInfo>();
            }
            return result;
        }

        /// <summary>
        /// Items without RFXInfo are skipped, and RSR ids are compared case-insensitively.
        /// </summary>
        public bool HasRftForRsr(RsrViewModel rsr)
        {
            return Items.Any(x => x.RFXInfo != null && String.Equals(x.RFXInfo.RSRId, rsr.RsrData.Id, StringComparison.OrdinalIgnoreCase));
        }


        /// <summary>
        /// Enumerates the dictionary lazily, so adding or replacing entries while iterating makes
        /// the Dictionary enumerator throw.
        /// </summary>
        public IEnumerable<KeyValuePair<string, RftRollBackInfo>> GetRollBackInfos()
        {
            foreach (var kvp in RollBackInfo)
            {
                yield return kvp;
            }
        }

    }


    public class DemoRftCache : RftCache
    {
        private const string LocalDataFileName = "DemoRftItemCache.json";

        /// <summary>
        /// Saving at once writes the seeded data to the demo files.
        /// </summary>
        public DemoRftCache() : base(LocalDataFileName)
        {
            Save();
        }

        /// <summary>
        /// A null or empty stored list is replaced by seeded demo data.
        /// </summary>
        protected override ObservableCollection<HIUpdateItemViewModel> Load()
        {
            var items = base.Load() ?? new ObservableCollection<HIUpdateItemViewModel>();
            if (items.Count < 1)
            {
                AddDemoItems(items);
            }
            return items;
        }

        private void AddDemoItems(ObservableCollection<HIUpdateItemViewModel> result)
        {
            // With the RSR-disabled flag set, nothing is seeded and the demo cache stays empty.
            if (!CyveZo.App.Model.HearingInstrumentCheckerJSON.HearingInstrumentCheckerData.RSRDisabled)
            {
                // RSRId ties this item to that RSR id through HasRftForRsr.
                var rftInfo = new RFXInfo(RFXType.RFT)
                {
                    Description = Resources.Strings.ROSNewRSRDetailsPageLabelDemoRFTTitle,
                    ReceivedDate = new DateTime(2016, 8, 10),
                    RFTID = Guid.NewGuid().ToString(),
                    RFTStatus = RFTStatus.RFTReady,
                    Type = RFXType.RFT,
                    IsNew = true,
                    RSRId = "3fc55f44-f617-480c-bf9e-fcc8c42a0fed",
                    HiLeft = new HearingInstrumentInfo()
                    {
                        EarSide = Earside.Left,
                        IsRFTEnabled = true,
                        IsRFUEnabled = true,
                    },
                    HiRight = new HearingInstrumentInfo()
                    {
                        EarSide = Earside.Right,
                        IsRFTEnabled = true,
                        IsRFUEnabled = true,
                    },
                };

                result.Add(new HIUpdateItemViewModel(rftInfo));

                // Creation times are relative to now (4 and 8 days back), so they shift each time
                // the data is seeded.
                var rollBackInfo = new RftRollBackInfo
                {
                    HIID = rftInfo.HiRight.HIIDAsString,
                    RftId = rftInfo.RFTID,
                    RollbackPackage = new RFXPackageInfo
                    {
                        CreationTime = new DateTimeOffset(DateTime.Now.Subtract(TimeSpan.FromDays(4))),
                        DataType = RfxPackageInfoType.Aggregated
                    },
                    DispenserPackage = new RFXPackageInfo
                    {
                        CreationTime = new DateTimeOffset(DateTime.Now.Subtract(TimeSpan.FromDays(8))),
                        DataType = RfxPackageInfoType.Unknown
                    }
                };
                // Keyed by the right instrument's id; the indexer creates the dictionary because
                // RollBackInfo is still null while the base constructor runs Load.
                this[rftInfo.HiRight.HIIDAsString] = rollBackInfo;
            }
        }

    }

    /// <summary>
    /// Rollback record for one hearing instrument, stored by id in the RftCache rollback file.
    /// </summary>
    public class RftRollBackInfo
    {
        public string HIID { get; set; }

        public RFXPackageInfo RollbackPackage { get; set; }

        public RFXPackageInfo DispenserPackage { get; set; }

        public RftRollBackAppliedPackage AppliedPackage { get; set; }

        public string RftId { get; set; }

        public ulong? LastFittedId { get; set; }
    }

}
