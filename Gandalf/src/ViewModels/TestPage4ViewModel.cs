/*
 * Backs a second test page with cloud test switches, an ADL send button and two custom brand
 * colours edited as hex text. The constructor takes the cloud manager, hearing model and
 * persistence manager from the IoC container, subscribes to hearing-system changes and attaches to
 * the current system. It then builds the SendADL button and loads the stored custom colours. A
 * State change on either instrument recomputes InError and raises change for all properties. Each
 * colour setter writes the raw text into the shared colours object and validates it, possibly
 * saving it, through UpdateBrandColor.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using Gandalf.Classes;
using Gandalf.Managers;
using Gandalf.Managers.CustomBrandManager;
using Gandalf.ViewModels.Common;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Persistence;
using CyveZo.App.Cloud;
using CyveZo.App.Common;
using CyveZo.App.Model;
using static CyveZo.App.Model.HearingInstrumentCheckerJSON;

namespace Gandalf.ViewModels
{
	public class TestPage4ViewModel : MvxViewModel
	{
		private IHearingModel hearingModel;
		private IHearingSystem hearingSystem;
		private IPersistenceManager persistenceManager;
		private IHearingInstrument hiLeft;
		private IHearingInstrument hiRight;
		private readonly ICustomBrandManager CustomBrandManager;
		private ICloudManager cloudManager;
		/// <summary>
		/// This is the one object passed to SetColors; both colour setters write into it, so saving
		/// one colour also saves whatever the other currently holds.
		/// </summary>
		private CustomColors _customColors;
		private bool adlIsBusy;
		private string adlError;
		private string customBrandColor;
		private string customBrandColorError;
		private string customBrandAlternateColor;
		private string customBrandAlternateColorError;
		private const string DefaultColorErrorMessage = "Only valid hex color is allowed.";
		private bool inError;

		public bool DemoMode => hearingModel.DemoMode;

		public bool TestCloudIsRosAvailable
		{
			// Defaults to true when the setting has never been written.
			get => persistenceManager.GetUserSettingAsBool("testSettings.cloud.isRosAvailable", true);
			set
			{
				// The demo-mode helper is refreshed after the write, so it runs with the new
				// value.
				persistenceManager.SetUserSetting("testSettings.cloud.isRosAvailable", value);
				DemoModeHelper.Refresh();
			}
		}

		public bool TestCloudIsRfuAvailable
		{
			get => persistenceManager.GetUserSettingAsBool("testSettings.cloud.isRfuAvailable", true);
			set
			{
				persistenceManager.SetUserSetting("testSettings.cloud.isRfuAvailable", value);
				DemoModeHelper.Refresh();
			}
		}

		public string PNSHandle => cloudManager.CurrentRegistrationInfo?.DeviceInfo.PNSHandle;

		public bool AdlIsBusy
		{
			get => adlIsBusy;
			set
			{
				adlIsBusy = value;
				RaisePropertyChanged(nameof(AdlIsBusy));
			}
		}


		public string AdlError
		{
			get => adlError;
			set
			{
				adlError = value;
				RaisePropertyChanged(nameof(AdlError));
			}
		}

		/// <summary>
		/// True only when the checker data does not disable the cloud and the model is in demo
		/// mode.
		/// </summary>
		public bool CloudEnabled => !HearingInstrumentCheckerData.CloudDisabled && hearingModel.DemoMode;

        public bool InError
        {
            get => inError;
            set
            {
                inError = value;
                RaisePropertyChanged("InError");
            }
        }

		public string CustomBrandColor
        {
            get => customBrandColor;
            set
            {
                // The raw input goes into _customColors for validation and is put back to the
                // last accepted value when invalid, so a later save never writes it.
                _customColors.Brand = value;
                bool isValid = UpdateBrandColor(value);
                if (!isValid)
                {
                    _customColors.Brand = customBrandColor;
                }

				// Traces: "FF00AA" is saved and accepted; "FF0" is accepted and kept but not
				// saved; "" is saved and accepted; "GG" is rejected with the error message;
				// "FF00AA1" fails at length 7, so neither branch runs and the stored value and
				// error stay as they were.
				if (value.Length <= 6 && !isValid)
				{
					CustomBrandColorError = DefaultColorErrorMessage;
				}
				else if (value.Length <= 6 && isValid)
				{
					customBrandColor = value;
					CustomBrandColorError = string.Empty;
				}

				// This is raised even on rejection, so bound views read back the last accepted
				// colour.
				RaisePropertyChanged(nameof(CustomBrandColor));
            }
        }

		public string CustomBrandColorError
        {
            get => customBrandColorError;
            set
            {
                customBrandColorError = value;
                RaisePropertyChanged(nameof(CustomBrandColorError));
            }
        }

		/// <summary>
		/// Follows the same validation and save path as CustomBrandColor, applied to the alternate
		/// colour of the shared object.
		/// </summary>
		public string CustomBrandAlternateColor
        {
            get => customBrandAlternateColor;
            set
            {
                _customColors.BrandAlternate = value;
                bool isValid = UpdateBrandColor(value);
                if (!isValid)
                {
                    _customColors.BrandAlternate = customBrandAlternateColor;
                }

                if (value.Length <= 6 && !isValid)
                {
                    CustomBrandAlternateColorError = DefaultColorErrorMessage;
                }
                else if (value.Length <= 6 && isValid)
                {
                    customBrandAlternateColor = value;
                    CustomBrandAlternateColorError = string.Empty;
                }
                RaisePropertyChanged(nameof(CustomBrandAlternateColor));
            }
        }

		public string CustomBrandAlternateColorError
        {
            get => customBrandAlternateColorError;
            set
            {
                customBrandAlternateColorError = value;
                RaisePropertyChanged(nameof(CustomBrandAlternateColorError));
            }
        }

		public ButtonViewModel SendADL { get; private set; }

		private void AttachToHearingSystem(IHearingSystem newHearingSystem)
		{
			hearingSystem = newHearingSystem;
			hiLeft = hearingSystem.Left;
			hiRight = hearingSystem.Right;
			hiLeft.PropertyChanged += HearingInstrumentPropertyChanged;
			hiRight.PropertyChanged += HearingInstrumentPropertyChanged;
			RaiseAllPropertiesChanged();
		}

		private void DetachFromHearingSystem(IHearingSystem oldHearingSystem)
		{
			oldHearingSystem.Left.PropertyChanged -= HearingInstrumentPropertyChanged;
			oldHearingSystem.Right.PropertyChanged -= HearingInstrumentPropertyChanged;
		}

		public TestPage4ViewModel(ICustomBrandManager customBrandManager)
		{
            CustomBrandManager = customBrandManager;
			// These three come from the container's singletons rather than from constructor
			// parameters.
			cloudManager = Mvx.IoCProvider.GetSingleton<ICloudManager>();
			hearingModel = Mvx.IoCProvider.GetSingleton<IHearingModel>();
			persistenceManager = Mvx.IoCProvider.GetSingleton<IPersistenceManager>();
			hearingModel.CurrentHearingSystemChanged += OnCurrentHearingSystemChanged;

			AttachToHearingSystem(hearingModel.CurrentHearingSystem);

			// The can-execute predicate is !AdlIsBusy, so the button is disabled while a send
			// runs; RaiseCanExecuteChanged after setting the flag and again in finally makes the
			// button recheck it.
			var sendADLCommand = new MvxCommand(async () =>
			{
				AdlIsBusy = true;
				AdlError = null;
				try
				{
					// The container constructs a fresh ADLManager for each click.
					var adlManager = Mvx.IoCProvider.IoCConstruct<ADLManager>();
					SendADL.Click.RaiseCanExecuteChanged();
                    await adlManager.SendADLDataAsync(true);
				}
				catch (Exception ex)
				{
					// Any failure is shown as the exception message in AdlError, which is cleared
					// at the start of each attempt.
					AdlError = ex.Message;
				}
				finally
				{
					AdlIsBusy = false;
					SendADL.Click.RaiseCanExecuteChanged();
				}
			}, () => !AdlIsBusy);

			SendADL = new ButtonViewModel
			{
				Click = sendADLCommand,
				Label = new LabelViewModel
				{
					FontStyle = SharedThemeManager.DarkTheme.FontStyles.Button1
				}
			};

			// The backing fields take the stored colours directly, bypassing the validating
			// setters.
			_customColors = CustomBrandManager.GetColors();
            customBrandColor = _customColors.Brand;
            customBrandAlternateColor = _customColors.BrandAlternate;
        }

		private void OnCurrentHearingSystemChanged(IHearingSystem oldHearingSystem, IHearingSystem newHearingSystem)
		{
			DetachFromHearingSystem(oldHearingSystem);
			AttachToHearingSystem(newHearingSystem);
		}

		public override void ViewDestroy(bool viewFinishing = true)
		{
			// The handlers are removed only when viewFinishing is true; otherwise the
			// subscriptions stay in place.
			if (viewFinishing)
			{
				hearingModel.CurrentHearingSystemChanged -= OnCurrentHearingSystemChanged;
				DetachFromHearingSystem(hearingSystem);
			}
			base.ViewDestroy(viewFinishing);
		}

		[ExcludeFromCodeCoverage]
		~TestPage4ViewModel()
        {
            DetachFromHearingSystem(hearingSystem);
        }

		private void HearingInstrumentPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			var hi = sender as IHearingInstrument;

			if (e.PropertyName == PropertyUtility.GetPropertyName(() => hi.State))
			{
				InError = GetInErrorStatus();
				RaiseAllPropertiesChanged();
			}
		}

        private bool GetInErrorStatus()
        {
            // True when no instrument is paired, or when none is connecting or connected; for
            // example, a single paired but disconnected instrument yields true.
            return !hearingSystem.AnyPairedHearingInstruments() ||
                   (!hearingSystem.AnyConnectingHearingInstruments() && !hearingSystem.AnyConnectedHearingInstruments());
        }

		private bool UpdateBrandColor(string newColor)
        {
            // The pattern needs one or more hex digits, so an empty string does not match.
            Regex regex = new Regex(@"^[a-fA-F0-9]+$");
            bool isValid = regex.IsMatch(newColor);

			// Saves when the text is exactly six hex digits or empty; since && binds tighter than
			// ||, the empty case saves even though the regex fails.
			if (newColor.Length == 6 && isValid || newColor.Length == 0)
			{
				CustomBrandManager.SetColors(_customColors);
			}

            // Rejects non-empty text that is not hex, and anything longer than six characters;
            // empty text and shorter hex strings return true.
            if ((!isValid && newColor.Length > 0) || newColor.Length > 6) 
			{
				return false;
			}
            return true;
        }
	}
}
