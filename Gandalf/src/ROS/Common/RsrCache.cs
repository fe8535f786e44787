/*
 * Stores RSR list-item view models in a JSON file through the inherited item cache, and looks them
 * up by RSR id or by the hearing instruments of the current cloud registration. RsrCache loads its
 * items in the constructor. DemoRsrCache uses a separate file, adds two sample items when loading
 * yields nothing, and saves at once so the sample items are written to disk.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Gandalf.Classes;
using Gandalf.ViewModels.Common;
using CyveZo.App.Cloud;
using Resources;

namespace Gandalf.ROS.Common
{
    public class RsrCache : AbstractItemCache<RsrViewModel>
    {
        private const string LocalDataFileName = "RsrItemCache.json";
        protected const string IconNameRead = "ros_readmail_s";
        public const string DemoLinkedRsrId = "3fc55f44-f617-480c-bf9e-fcc8c42a0fed";

        public RsrCache() : this(LocalDataFileName)
        {
        }

        protected RsrCache(string filename) : base(filename)
        {
            Items = Load();
        }

        /// <summary>
        /// Matches the id exactly and case-sensitively; returns null when nothing matches, and
        /// items without RsrData never match.
        /// </summary>
        public RsrViewModel GetByRsrId(string rsrId)
        {
            return Items.FirstOrDefault(x => x.RsrData != null && x.RsrData.Id == rsrId);
        }

        /// <summary>
        /// In demo mode every cached item is returned, and without a current registration none is.
        /// Otherwise an item is kept when its comparable HI id equals the left or right instrument
        /// id string; an item with null RsrData yields null, which matches only a side whose info
        /// or id is also null.
        /// </summary>
        public IEnumerable<RsrViewModel> ActiveItems
        {
            get
            {
                if (DemoModeHelper.IsInDemoMode)
                {
                    return Items;
                }

                if (ROSCacheHelper.CloudManager.CurrentRegistrationInfo == null)
                {
                    return Enumerable.Empty<RsrViewModel>();
                }

                return Items.Where(x => x.RsrData?.ComparableHiId() == ROSCacheHelper.CloudManager.CurrentRegistrationInfo.HILeftInfo?.HIIDAsString ||
                                        x.RsrData?.ComparableHiId() == ROSCacheHelper.CloudManager.CurrentRegistrationInfo.HIRightInfo?.HIIDAsString);
            }
        }

        /// <summary>
        /// Identity is the RsrData id alone, so two view models with the same id count as one item
        /// to the base cache; both need non-null RsrData, or reading Id throws.
        /// </summary>
        protected override bool AreSameIdentity(RsrViewModel a, RsrViewModel b)
        {
            return a.RsrData.Id == b.RsrData.Id;
        }

        public RsrViewModel FindLinkedRsr(string rsrId)
        {
            // Unlike GetByRsrId, this compares case-insensitively; items whose RsrData is null
            // are skipped as well.
            return Items.FirstOrDefault(x => x.RsrData != null && string.Equals(x.RsrData.Id, rsrId, System.StringComparison.OrdinalIgnoreCase));
        }
    }

    public class DemoRsrCache : RsrCache
    {
        private const string LocalDataFileName = "DemoRsrItemCache.json";

        public DemoRsrCache() : base(LocalDataFileName)
        {
            Save(); //Force save of demo RSRs
        }

        protected override ObservableCollection<RsrViewModel> Load()
        {
            // A null result from the base loader is replaced with an empty collection, so the
            // seeding below never runs on null.
            var result = base.Load() ?? new ObservableCollection<RsrViewModel>();
            if (result.Count < 1)
            {
                AddDemoItems(result);
            }

            return result;
        }

        private void AddDemoItems(ObservableCollection<RsrViewModel> result)
        {
            // The counter gives the seeded items the ids "1" and "2", in the order they are added.
            var i = 0;
            result.Add(new RsrViewModel(new StringsIds(nameof(Strings.ROSNewRSRDefineProblemStepOneChoiceLabelTooLoud)),
                System.DateTime.Now, RSRStatus.Responded, IconNameRead)
            {
                RsrData = new RSRResponseInfo
                {
                    AutoReplyMessage = Strings.ROSNewRSRDefineProblemStepOneChoiceLabelTooLoud,
                    Status = RSRStatus.Responded,
                    Id = (++i).ToString(),
                    ReceivedDate = new System.DateTime(2016, 08, 08)
                }
            });
            result.Add(new RsrViewModel(new StringsIds(nameof(Strings.ROSNewRSRDefineProblemStepOneChoiceLabelTooSoft)),
                System.DateTime.Now, RSRStatus.Responded, IconNameRead)
            {
                RsrData = new RSRResponseInfo
                {
                    AutoReplyMessage = Strings.ROSNewRSRDefineProblemStepOneChoiceLabelTooSoft,
                    Status = RSRStatus.Unknown,
                    Id = (++i).ToString(),
                    ReceivedDate = new System.DateTime(2016, 08, 08)
                }
            });
        }
    }
}
