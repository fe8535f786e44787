/*
 * Holds a snapshot of an RFT item and of the cached rollback infos for the install flow. Create
 * deep-copies the view model with a JSON round trip, so later changes to the cached item don't
 * alter the snapshot, and then copies every rollback entry.
 */
using System.Collections.Generic;
using Gandalf.ROS.Common;
using Newtonsoft.Json;
using CyveZo.App.Cloud;

namespace Gandalf.ROS
{
    public class RftInstallationData
    {
        public RFXInfo? RFXInfo { get; set; }

        public RFXDataInfo? DetailsInfo { get; set; }

        public static RftInstallationData Create(HIUpdateItemViewModel vm)
        {
            // Make a deep copy of the viewmodel
            var vmClone = JsonConvert.DeserializeObject<HIUpdateItemViewModel>(JsonConvert.SerializeObject(vm));
            
            var result = new RftInstallationData
            {
                RFXInfo = vmClone.RFXInfo,
                DetailsInfo = vmClone.DetailsInfo,
            };

            foreach (var rollbackInfo in ROSCacheHelper.RftCache.GetRollBackInfos())
            {
                // Dictionary.Add throws if a key repeats.
                result.RollBackData.Add(rollbackInfo.Key, rollbackInfo.Value);
            }

            return result;
        }

        public Dictionary<string, RftRollBackInfo> RollBackData { get; } = new();
    }
}
