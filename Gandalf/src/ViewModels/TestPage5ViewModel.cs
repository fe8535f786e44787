/*
 * Shows diagnostic status for the left and right hearing instruments of the current hearing
 * system, along with cloud results, as display strings. The constructor subscribes to
 * hearing-system and cloud-availability changes and attaches to the current system. It then fills
 * the backing-field properties with cloud RFT, live-assistance and consent results, receiver CRC
 * checks, RFU package validation and firmware revisions. The expression-bodied properties instead
 * read the attached instruments each time they are read. Instrument property changes, system swaps
 * and cloud-availability changes raise change notification for every property, so bindings re-read
 * them all.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Gandalf.Services;
using MvvmCross;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using Persistence;
using CyveZo.App.Cloud;
using CyveZo.App.Common;
using CyveZo.App.Common.Logging;
using CyveZo.App.Model;
using CyveZo.App.Model.Consent;
using CyveZo.App.Model.FirmwareUpdate;
using CyveZo.XPlatform.CommonDataFormatAPI.Models;
using CyveZo.XPlatform.Helpers;
using CyveZo.XPlatform.HardwareExtensions;
using Gandalf.Classes;
using CyveZo.App.Cloud.Extensions;

namespace Gandalf.ViewModels
{
    public class TestPage5ViewModel : MvxViewModel
    {
        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<TestPage5ViewModel>();

        private readonly IHearingModel _hearingModel;
		private readonly ICloudManager _cloudManager;

		private IHearingSystem _hearingSystem;

		private IHearingInstrument _hiLeft;
		private IHearingInstrument _hiRight;

		/// <summary>
		/// Shows "-" while the left instrument has no UUID; otherwise shows the flag's text, such
		/// as "True".
		/// </summary>
		public string IsLeftHIRftEnabled => string.IsNullOrEmpty(_hiLeft.UUID) ? "-" : _hiLeft.IsRFTEnabled.ToString();

		public string IsRightHIRftEnabled => string.IsNullOrEmpty(_hiRight.UUID) ? "-" : _hiRight.IsRFTEnabled.ToString();

		public string IsLeftHIRfuEnabled => string.IsNullOrEmpty(_hiLeft.UUID) ? "-" : _hiLeft.IsRFUEnabled.ToString();

		public string IsRightHIRfuEnabled => string.IsNullOrEmpty(_hiRight.UUID) ? "-" : _hiRight.IsRFUEnabled.ToString();

		public bool? IsRfuEnabledGlobally => _cloudManager.Register.IsRfuEnabledGlobally;

        /// <summary>
        /// Shows the HIID as Base64 of its bytes, or "-" when any one of these holds: there is no
        /// HIID, the app is in demo mode, or the instrument is not in use.
        /// </summary>
        public string RightHIID => _hiRight.Info.HIID == null || DemoModeHelper.IsInDemoMode || !_hiRight.InUse ? "-" : _hiRight.Info.HIID.GetBase64StringFromBytes();

        public string LeftHIID => _hiLeft.Info.HIID == null|| DemoModeHelper.IsInDemoMode || !_hiLeft.InUse ? "-" : _hiLeft.Info.HIID.GetBase64StringFromBytes();
        
        private string _leftHiCloudRftValue;
        public string LeftHiCloudRftValue
        {
            get => _leftHiCloudRftValue;
            set => SetProperty(ref _leftHiCloudRftValue, value);
        }
		
        private string _rightHiCloudRftValue;
        public string RightHiCloudRftValue
        {
            get => _rightHiCloudRftValue;
            set => SetProperty(ref _rightHiCloudRftValue, value);
        }

        private string _isLAEnabledForPatientHis;
        public string IsLAEnabledForPatientHis
        {
            get => _isLAEnabledForPatientHis;
            set => SetProperty(ref _isLAEnabledForPatientHis,value);
        }

        private string _consentStatus;
        public string ConsentStatus
        {
            get => _consentStatus;
            set => SetProperty(ref _consentStatus, value);
        }
        
        private string _consentOrigin;
        public string ConsentOrigin
        {
            get => _consentOrigin;
            set => SetProperty(ref _consentOrigin, value);
        }

        private string _crcLeft;
        public string CRC_Left
        {
            get => _crcLeft;
            set => SetProperty(ref _crcLeft, value);
        }
        
        private string _crcRight;
        public string CRC_Right
        {
            get => _crcRight;
            set => SetProperty(ref _crcRight, value);
        }
        
        private string _rfuCertValid;
        public string RFUCertValid
        {
            get => _rfuCertValid;
            set => SetProperty(ref _rfuCertValid, value);
        }
        private string _rfuPackageValid;
        
        public string RFUPackageValid
        {
            get => _rfuPackageValid;
            set => SetProperty(ref _rfuPackageValid, value);
        }

        private string _fWVLeft;
        public string FWVLeft
        {
            get => _fWVLeft;
            // A null or empty firmware revision is stored as "-", so the display never shows a
            // blank.
            set => SetProperty(ref _fWVLeft, !string.IsNullOrEmpty(value) ? value : "-");
        }
        
        private string _fWVRight;
        public string FWVRight
        {
            get => _fWVRight;
            set => SetProperty(ref _fWVRight, !string.IsNullOrEmpty(value) ? value : "-");
        }
        
        public TestPage5ViewModel(IHearingModel hearingModel, ICloudManager cloudManager)
        {
            _hearingModel = hearingModel ?? throw new ArgumentNullException(nameof(hearingModel));
			_cloudManager = cloudManager ?? throw new ArgumentNullException(nameof(cloudManager));

			// Subscribing here keeps this view model referenced by both event sources.
			_hearingModel.CurrentHearingSystemChanged += OnHearingSystemChanged;
            _cloudManager.Consent.CloudAvailabilityChanged += CloudAvailabilityChanged;

			// Must run before the calls below, because they dereference _hiLeft and _hiRight.
			AttachToHearingSystem(_hearingModel.CurrentHearingSystem);
			
			// The returned task is started without waiting; its values arrive later through
			// SetProperty notifications once the cloud calls finish.
			UpdateCloudValues();
			GetCRCDataLeft();
			GetCRCDataRight();
			RFUValidation();
			GetFWVersion();
		}

		private void GetFWVersion()
		{
			// Reads from the model's current system rather than _hiLeft; a missing instrument
			// gives null, which the setter turns into "-".
			FWVLeft = _hearingModel?.CurrentHearingSystem.Left?.Info.FirmwareRevision;
			FWVRight = _hearingModel?.CurrentHearingSystem.Right?.Info.FirmwareRevision;
		}

		private void RFUValidation()
		{
			// The stored test firmware update data is a JSON string; null means no package is
			// stored.
			var dataPackagePath = Mvx.IoCProvider.GetSingleton<IPersistenceManager>().GetTestFirmwareUpdateData();
			if(dataPackagePath!=null){
				try{
					// If deserializing or either check throws, both fields keep their earlier
					// values, which are null at construction.
					FirmwareUpdatePackageData data =  JsonConvert.DeserializeObject<FirmwareUpdatePackageData>(dataPackagePath);
					RFUCertValid = data.IsPackageCertificateValid().ToString();
					RFUPackageValid = data.IsRFUPackageDataValid().ToString();
				}
				catch(Exception){
				}
				
			}
			else{
				// Both fields get the same text so the page shows that no package exists.
				RFUCertValid = "No RFU found";
				RFUPackageValid = "No RFU found";
			}
			
		}
		

		private void GetCRCDataLeft()
		{
			try
			{
				// Parses the receiver-in-ear data and shows whether its CRC is valid, or "-" when
				// there is no UUID. The specific catches come before the general one so that each
				// can report its own text.
				CRC_Left = string.IsNullOrEmpty(_hiLeft.UUID) ? "-" : _hiLeft.ReceiverInEar.Parse().Status.IsCRCValid.ToString();
			}
			catch (NotSupportedException)
			{
				CRC_Left = "Parsed Rie Data not supported";
			}
			catch (CrcVerificationException )
			{
				CRC_Left = "ReceiverDataParser threw CrcVerificationException";
			}
			catch (Exception e) {
				// The fallback shows only the exception's type name.
				CRC_Left = $"Parsed Rie Data threw Exception: {e.GetType()?.ToString()}";
			}
		}

		private void GetCRCDataRight()
		{
			try
			{
				// Mirrors GetCRCDataLeft for the right instrument.
				CRC_Right = string.IsNullOrEmpty(_hiRight.UUID) ? "-" : _hiRight.ReceiverInEar.Parse().Status.IsCRCValid.ToString();
			}
			catch (NotSupportedException)
			{
				CRC_Right = "Parsed Rie Data not supported";
			}
			catch (CrcVerificationException )
			{
				CRC_Right = $"ReceiverDataParser threw CrcVerificationException";
			}
			catch (Exception e) {
				CRC_Right = $"Parsed Rie Data threw Exception: {e.GetType()?.ToString()}";
			}
		}

        private async void CloudAvailabilityChanged(object sender, EventArgs e)
        {
            // Waits for the refresh before raising notifications, so the computed properties are
            // re-read together with the new cloud values.
            await UpdateCloudValues();
            RaiseAllPropertiesChanged();
        }

        private async Task UpdateCloudValues()
        {
            try
            {
                // Runs only outside demo mode and when registration info exists; otherwise the
                // cloud fields keep their earlier values.
                if (DemoModeHelper.IsInDemoMode == false&& _cloudManager.CurrentRegistrationInfo!=null)
				{
					var lhDataModel = _hiLeft.ToHIDataModel();
					var rhDataModel = _hiRight.ToHIDataModel();
					// For each side, shows "-" when there is no UUID; otherwise shows the cloud's
					// answer, e.g. "False".
					LeftHiCloudRftValue = string.IsNullOrEmpty(_hiLeft.UUID) ? "-" : ( await _cloudManager.RFT.CanPerfromROSOnGivenHi(lhDataModel)).ToString();
					RightHiCloudRftValue = string.IsNullOrEmpty(_hiRight.UUID) ? "-" : (await _cloudManager.RFT.CanPerfromROSOnGivenHi(rhDataModel)).ToString();
					// Passes the right instrument's HIID and BT address first, then the left's; a
					// null data model passes null for both of its values.
					IsLAEnabledForPatientHis = await _cloudManager.Rendezvous.GetLiveAssistanceStatusAsString(rhDataModel?.HIID,rhDataModel?.BTAddress,lhDataModel?.HIID,lhDataModel?.BTAddress);
					var ConsentInfo = await _cloudManager.Consent.GetPatientConsentStatusAsync();
					// Status and origin become null when no consent info is returned.
					ConsentStatus = ConsentInfo?.Status.ToString();
					ConsentOrigin = ConsentInfo?.Origin.ToString();

				}
            }
            catch (Exception e)
            {
                // Any failure is only logged; properties set before the exception keep their new
                // values.
                Logger.Error(e, "Exception caught in UpdateCloudValues");
            }
            
        }

        private async void LaunchConsentFlow()
        {
            var consentManager = await Singleton.Get<IConsentManager>();
            // Resolves the consent manager asynchronously, then requests connectivity consent,
            // passing true.
            await consentManager.RequestConsentAsync(ConsentState.Connectivity, true);
        }
        
        #region Event handlers

        private void OnHearingSystemChanged(IHearingSystem oldHearingSystem, IHearingSystem newHearingSystem)
		{
			// Detaching first stops the old instruments from raising notifications on this view
			// model once the new pair is attached.
			DetachFromHearingSystem(oldHearingSystem);
			AttachToHearingSystem(newHearingSystem);
		}

		private void AttachToHearingSystem(IHearingSystem newHearingSystem)
		{
			// Replaces both instrument references; the computed properties read from the new pair
			// after the notification below.
			_hearingSystem = newHearingSystem;

			_hiLeft = _hearingSystem.Left;
			_hiRight = _hearingSystem.Right;

			_hiLeft.PropertyChanged += HearingInstrumentPropertyChanged;
			_hiRight.PropertyChanged += HearingInstrumentPropertyChanged;

			RaiseAllPropertiesChanged();
		}

		private void DetachFromHearingSystem(IHearingSystem oldHearingSystem)
		{
			// Removes the handler from the old pair; it dereferences oldHearingSystem and both of
			// its instruments.
			oldHearingSystem.Left.PropertyChanged -= HearingInstrumentPropertyChanged;
			oldHearingSystem.Right.PropertyChanged -= HearingInstrumentPropertyChanged;
		}

		private void HearingInstrumentPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// hi serves only to name properties in the expressions below.
			var hi = sender as IHearingInstrument;

			// Only the listed property names trigger a full refresh; changes to any other property
			// are ignored. "MixInState" is compared as a literal string.
			if (e.PropertyName == PropertyUtility.GetPropertyName(() => hi.State)
				|| e.PropertyName == PropertyUtility.GetPropertyName(() => hi.BatteryLevel)
				|| e.PropertyName == PropertyUtility.GetPropertyName(() => hi.BatteryChargingState)
				|| e.PropertyName == PropertyUtility.GetPropertyName(() => hi.IsDeviceConnected)
				|| e.PropertyName == "MixInState"
				|| e.PropertyName == PropertyUtility.GetPropertyName(() => hi.IsRemoteControlPaired)
				|| e.PropertyName == PropertyUtility.GetPropertyName(() => hi.Info)
				|| e.PropertyName == PropertyUtility.GetPropertyName(() => hi.IsBTBPaired)
				)
			{
				RaiseAllPropertiesChanged();
			}
		}

		#endregion Event handlers
    }
}
