/*
 * Sends device history records to the cloud for each hearing instrument, and sends again only when
 * its firmware or last fitted ID changes. A send is triggered at construction, whenever the app is
 * registered in the cloud, and whenever an instrument's State becomes Ready. Every send goes
 * through SendDHRAsync. It holds one async lock while CanSendDHR checks readiness, consent and the
 * repository's stored record, and then lets the repository send and save, so checks and saves from
 * different triggers never interleave.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using CyveZo.App.Common;
using Nito.AsyncEx;
using CyveZo.App.Common.Extensions;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;
using CyveZo.App.Cloud;

namespace Gandalf
{
	public class DHRManager : IDHRManager
	{
		private readonly IHearingSystem LiveHearingSystem;
		private readonly ICloudManager CloudManager;
		private readonly IDHRRepository DHRRepository;

		/// <summary>
		/// Serializes SendDHRAsync calls across all instruments, so each check-send-save sequence
		/// finishes before the next check reads the repository's list.
		/// </summary>
		private readonly AsyncLock DHRLock = new AsyncLock();

		public DHRManager(IHearingModel hearingModel, ICloudManager cloudManager, IDHRRepository dhrRepository)
		{
			LiveHearingSystem = hearingModel.LiveHearingSystem;
			CloudManager = cloudManager;
			DHRRepository = dhrRepository;
			Setup();
		}

		private void Setup()
		{
			AttachToHearingInstrumentsChanges(LiveHearingSystem);

			CloudManager.Register.AppRegisteredInCloud += (sender, e) => { SendDHRForConnectedHearingInstruments(); return; };

			SendDHRForConnectedHearingInstruments();
		}

		private async Task SendDHRForConnectedHearingInstruments()
        {
			var hearingInstruments = LiveHearingSystem.GetConnectedHearingInstruments();
			// Starts one send per instrument at once, but the lock inside SendDHRAsync still makes
			// them run one after another.
			await Task.WhenAll(hearingInstruments.Select(SendDHRAsync).ToArray());
        }

		public async Task SendDHRAsync(IHearingInstrument hearingInstrument)
        {
			using(await DHRLock.LockAsync())
            {
				if (!CanSendDHR(hearingInstrument)) 
				{ 
					return; 
				}
				await DHRRepository.SendDRHData(hearingInstrument);
			} 
		}

		public bool CanSendDHR(IHearingInstrument hearingInstrument)
		{
			if (!IsHearingInstrumentReady(hearingInstrument))
			{
				return false;
			}
			if (!CloudManager.Consent.IsRFUConsentGiven)
			{
				return false;
			}

			// Records are matched by UUID. Having no record means nothing has been saved for this
			// instrument yet, so it is sent.
			var dhrModelForCurrentInstrument = DHRRepository.DHRModelList.FirstOrDefault(x => x.UUID == hearingInstrument.UUID);
			if (dhrModelForCurrentInstrument == null)
			{
				return true;
			}

			// For example, a stored firmware "1.0" with the instrument reporting "1.1" gives true
			// and a resend, while equal firmware and equal last fitted timestamps give false.
			return IsUnknownHearingInstrument(dhrModelForCurrentInstrument, hearingInstrument) || 
				   DidFirmwareChange(dhrModelForCurrentInstrument, hearingInstrument)		  || 
				   DidLastFittedIDChange(dhrModelForCurrentInstrument, hearingInstrument);
		}

		private bool IsHearingInstrumentReady(IHearingInstrument hearingInstrument)
		{
			return hearingInstrument.State == HearingInstrumentState.Ready;
		}

		private bool IsUnknownHearingInstrument(DHRModel dHRModel, IHearingInstrument hearingInstrument)
		{
			return dHRModel.UUID != hearingInstrument.UUID;
		}

		private bool DidFirmwareChange(DHRModel dHRModel, IHearingInstrument hearingInstrument)
		{
			return dHRModel.Firmware != hearingInstrument.Info.FirmwareRevision;
		}

		private bool DidLastFittedIDChange(DHRModel dHRModel, IHearingInstrument hearingInstrument)
		{
			return dHRModel.LastFittedID != CyveZo.App.HI.LastFittedIDUtility.ExtractTimestampFromLastFittedID(hearingInstrument.LastFittedId);
		}

		/// <summary>
		/// Only a change of State to Ready starts a send; every other property change is ignored.
		/// </summary>
		private async void HiPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			var instrument = sender as IHearingInstrument;
			if (e.PropertyName == nameof(instrument.State) && instrument.State == HearingInstrumentState.Ready)
			{
				await SendDHRAsync(instrument);
			}
		}

		private void AttachToHearingInstrumentsChanges(IHearingSystem newHearingSystem)
		{
			newHearingSystem.Instruments.ForEach(hi => hi.PropertyChanged += HiPropertyChanged); 
		}
	}
}
