/*
 * Serializable state of one RFU flow, stored by RfuCache. With MemberSerialization.OptIn, only the
 * members marked JsonProperty are written, so IsNew is not persisted. OrderedKeyValues sorts the
 * package dictionary by the instrument's ear side. GetCurrentValue picks the entry at
 * CurrentPackageIndex in that order.
 */
using System.Collections.Generic;
using System.Linq;
using Gandalf.Classes;
using Gandalf.ViewModels.Common.Pages;
using Newtonsoft.Json;
using CyveZo.App.Cloud;

using CyveZo.XPlatform.CloudCommonData.Models;

namespace Gandalf.ROS.RFU;

[JsonObject(MemberSerialization.OptIn)]
public class RfuFlow : PageViewModelNavigationStateBase, ICacheItem
{
    [JsonProperty]
    public string RfuId { get; set; }

    [JsonProperty]
    public Dictionary<string, RemoteFirmwareUpdateInfo> DataDictionary { get; set; }
    [JsonProperty]
    public Dictionary<string, RFUReleaseNotesDataModel> ReleaseNotesDictionary { get; set; }
    [JsonProperty]
    public int CurrentPackageIndex { get; set; }
    [JsonProperty]
    public  bool InstallationStarted{ get; set; }
    [JsonProperty]
    public  bool InstallationAbortedFromBatteryFailure{ get; set; }
    [JsonProperty]
    public int RecoveryStartIndex{ get; set; }

    /// <summary>
    /// Counts through OrderedValues. For example, with two packages, index 1 returns the second in
    /// ear-side order. A negative or too-large index, or a null dictionary, returns null.
    /// </summary>
    public RemoteFirmwareUpdateInfo GetCurrentValue()
    {
        int i = 0;
        foreach (var item in OrderedValues)
        {
            if (i == CurrentPackageIndex)
            {
                return item;
            }

            i++;
        }

        return null;
    }
    
    public IEnumerable<RemoteFirmwareUpdateInfo> OrderedValues => OrderedKeyValues.Select(x => x.Value);
    
    public IEnumerable<KeyValuePair<string, RemoteFirmwareUpdateInfo>> OrderedKeyValues
    {
        get
        {
            if (DataDictionary != null)
            {
                // Sorted ascending by the EarSide enum value; OrderBy is stable, so entries with
                // the same side keep their dictionary order.
                return DataDictionary.OrderBy(x => x.Value.HearingInstrument.EarSide);
            }

            return Enumerable.Empty<KeyValuePair<string, RemoteFirmwareUpdateInfo>>();
        }
    }

    public bool IsNew { get; set; }
}
