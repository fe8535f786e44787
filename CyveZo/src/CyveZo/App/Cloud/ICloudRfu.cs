/*
 * Contract for remote firmware updates: listing their status, fetching update data for a right and
 * left instrument, saving a status change with a notify flag, and reading release notes for a
 * firmware version.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CyveZo.XPlatform.CloudCommonData.Models;

namespace CyveZo.App.Cloud
{
    /// <summary>
    /// Remote firmware updates (RFU) offered for the user's hearing instruments.
    /// </summary>
    public interface ICloudRfu
    {
        Task<List<RemoteFirmwareUpdateDataModel>> GetRfuStatusAsync();

        Task<RemoteFirmwareUpdateInfo> GetRfuDataAsync(string rfuId, HearingInstrumentInfo right, HearingInstrumentInfo left);

        Task UpdateRfuStatusAsync(RemoteFirmwareUpdateDataModel model, bool notify = true);

        Task<List<RFUReleaseNotesDataModel>> GetRFUReleaseNotesAsync(string firmwareVersion);
    }
}
