/*
 * Keeps the list of device history records last sent for each instrument, stored as JSON under the
 * DHRTable user setting. The list is loaded once in the constructor. SendDRHData sends an
 * instrument's records through the cloud manager and, only if that succeeds, updates the
 * instrument's entry and writes the whole list back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CyveZo.App.Cloud;
using CyveZo.XPlatform.Logging;
using ILogger = CyveZo.App.Common.Logging.ILogger;
using Newtonsoft.Json;
using Persistence;
using CyveZo.App.Model;
using CyveZo.App.Common.Logging;

namespace Gandalf
{
	public class DHRRepository : IDHRRepository
	{
		private readonly IPersistenceManager PersistenceManager;
		private readonly ICloudManager CloudManager;
		
		public const string DHRTable = "settings.dhr.list";

		public DHRRepository(IPersistenceManager persistenceManager,
			ICloudManager cloudManager)
		{
			PersistenceManager = persistenceManager;
			CloudManager = cloudManager;
			// Loaded before any send, so DHRManager.CanSendDHR sees records saved in earlier runs.
			DHRModelList = LoadAllDHRDataFromUserSettings(DHRTable);
		}

		public async Task SendDRHData(IHearingInstrument hearingInstrument)
        {
			try
			{
				await CloudManager.DHR.SendDeviceHistoryRecordsAsync(hearingInstrument);
				SaveDHRData(hearingInstrument);
			}
			catch (Exception exception)
			{
				// Failures are logged and not rethrown, so the stored entry stays unchanged and
				// the next check still allows a resend.
				logger.Error(exception, "SendDRHData exception caught");
			}
			
		}

		public List<DHRModel> DHRModelList { get; private set; }

		private List<DHRModel> LoadAllDHRDataFromUserSettings(string table)
		{
			var dHRModelList = new List<DHRModel>();
			var settingsDHRList = PersistenceManager.GetUserSettingAsString(table);
			// A missing or blank setting gives an empty list without attempting to deserialize.
			if (!string.IsNullOrWhiteSpace(settingsDHRList))
			{
				dHRModelList = JsonConvert.DeserializeObject<List<DHRModel>>(settingsDHRList);
			}
			return dHRModelList;
		}

		private void SaveDHRData(IHearingInstrument hearingInstrument)
		{
			DHRModel updatedDHRModel = HITODHRmodel(hearingInstrument);
			// Entries are keyed by UUID: an existing entry is replaced in place, otherwise the new
			// record is appended, so saving never adds a second entry for a UUID already present.
			var dhrModelForInstrument = DHRModelList.FirstOrDefault(x => x.UUID == updatedDHRModel.UUID);
			if (dhrModelForInstrument == null)
			{
				DHRModelList.Add(updatedDHRModel);
			}
			else
			{
				var indexFound = DHRModelList.IndexOf(dhrModelForInstrument);
				DHRModelList[indexFound] = updatedDHRModel;
			}

			PersistenceManager.SetUserSetting(DHRTable, JsonConvert.SerializeObject(DHRModelList));
		}

		private DHRModel HITODHRmodel(IHearingInstrument hearingInstrument)
		{
			return new DHRModel
			{
				UUID = hearingInstrument.UUID,
				LastFittedID = CyveZo.App.HI.LastFittedIDUtility.ExtractTimestampFromLastFittedID(hearingInstrument.LastFittedId),
				Firmware = hearingInstrument.Info.FirmwareRevision
			};
		}

		private static readonly ILogger logger = LogProvider.LogManager.GetLogger<DHRRepository>();
	}
}
