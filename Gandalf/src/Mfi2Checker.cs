/*
 * Decides whether to show a one-time dialog once MFi2 is negotiated by both instruments, using two
 * persisted user settings: a shown flag and the last stored negotiated state. ShouldShowMfi2Dialog
 * reports true only when the stored state was false and the current state is true, and then stores
 * the new state. The dialog is suppressed in demo mode, for bimodal users, and once the flag
 * written by SetDidShow is set.
 */
using System.Linq;
using H.Mobile;
using Microsoft.Maui.Devices;
using CyveZo.App.Model;
using Persistence;
using Gandalf.Classes;

namespace Gandalf
{
	public partial class Mfi2Checker
	{
		private readonly IHearingModel _hearingModel;
		private readonly IPersistenceManager _persistenceManager;

		public Mfi2Checker(IPersistenceManager persistenceManager, IHearingModel hearingModel)
		{
			_persistenceManager = persistenceManager;
			_hearingModel = hearingModel;
		}

		private bool IsMfi2Negotiated => _hearingModel.CurrentHearingSystem.IsFeatureSupportedByBothInstruments(SupportedFeatures.MFi2);
		internal void SetDidShow() => _persistenceManager.SetUserSetting("mfi2.enabled.dialog.shown", true);

		private bool GetDidShow()
		{
			return _persistenceManager.GetUserSettingAsBool("mfi2.enabled.dialog.shown");
		}

		public bool IsBimodal()
		{
			return _persistenceManager.BimodalLockedIn() != BimodalSide.Unknown;
		}

		internal bool ShouldShowMfi2Dialog()
		{
			// 1. Should we be in demo mode, data will not be true...
			if (DemoModeHelper.IsInDemoMode)
			{
				return false;
			}

			if (IsBimodal())
			{
				return false;
			}

			// 2. Only show it once
			if (GetDidShow())
			{
				return false;
			}

			// 3. Check the state
			if (!IsMfi2StatePersisted())
			{
				// Stores the current state before the comparison, so on a first check the
				// comparison reads this freshly stored value.
				PersistCurrentMfi2State();
			}

			var hasChanged = HasMfi2NegotiatedStateChanged();
			if (hasChanged)
			{
				PersistCurrentMfi2State();
			}

			return hasChanged && IsMfi2Negotiated;
		}

		private bool HasMfi2NegotiatedStateChanged()
		{
			var isMfi2 = IsMfi2Negotiated;
			var stateBefore = _persistenceManager.GetUserSettingAsBool("mfi2.negotiated");
			// Only a change from false to true counts: stored false with current true gives true,
			// while stored true with current false gives false.
			return isMfi2 && !stateBefore;
		}

		private bool Is_iPhone11_or_up()
		{
			if (Microsoft.Maui.Devices.DeviceInfo.Idiom != DeviceIdiom.Phone)
				return false;

			if (!H.Mobile.Platform.IsIOS)
				return false;

			// The digits of the model string are joined into one number: a model "A12,1" gives 121
			// and passes, while "A9,3" gives 93 and fails.
			if (int.TryParse(new string(DeviceInfo.Model.Where(char.IsDigit).ToArray()), out var iphoneModelSpez) && iphoneModelSpez >= 121)
				return true;

			return false;
		}

		public bool HasMfi2EnabledPhone()
		{
			return Is_iPhone11_or_up() && H.Mobile.Platform.IsIOS_14_OrAbove;
		}

		public void PersistCurrentMfi2State()
		{
			if (DemoModeHelper.IsInDemoMode)
			{
				return;
			}

			_persistenceManager.SetUserSetting("mfi2.negotiated", IsMfi2Negotiated);
		}
	}
}
