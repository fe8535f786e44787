/*
 * Decides when the onboarding dialog is shown, which the ShowViewRuleAsync base displays, and
 * records the outcome when it closes. It never matches once the prompt is marked shown, while a
 * VoIP session is bound or while installations are ongoing.
 */
using System.Threading.Tasks;
using Gandalf.Managers.VoipManager;
using Persistence;
using Gandalf.ROS.Common;
using Gandalf.ViewModels;

namespace Gandalf.Managers.StartupManager.Rules
{
	public class OnboardingRule : ShowViewRuleAsync<OnboardingDialog, bool>
	{
		private readonly IPersistenceManager _persistenceManager;
        private readonly IVoipManager _voipManager;

        public OnboardingRule(IPersistenceManager persistenceManager, IVoipManager voipManager)
		{
			_persistenceManager = persistenceManager;
            _voipManager = voipManager;
		}

		public override bool ShowInDemoMode => true;
		public override bool ShowInEntryFlow => false;

		public override Task<bool> IsMatchAsync()
		{
			if(_persistenceManager.GetUserSettingAsBool("settings.oboarding.prompt.shown"))
			{
				return Task.FromResult(false);
			}

			if (_voipManager.IsBound)
			{
				return Task.FromResult(false);
			}

			if (ROSCacheHelper.HasOngoingInstallations())
			{
				return Task.FromResult(false);
			}

			// The first evaluation that gets this far only sets the allow flag and returns false,
			// so the dialog can appear on a later evaluation at the earliest.
			if (!_persistenceManager.GetUserSettingAsBool("settings.onboarding.prompt.isallowed"))
			{
				_persistenceManager.SetUserSetting("settings.onboarding.prompt.isallowed", true);
				return Task.FromResult(false);
			}


			return Task.FromResult(true);
		}

		/// <summary>
		/// Stores the dialog result and marks the prompt shown, so IsMatchAsync returns false from
		/// then on; NudgingRule reads the same shown flag as its precondition.
		/// </summary>
		protected override void OnClose(bool result)
		{
			_persistenceManager.SetUserSetting("settings.oboarding.isallowed", result);
			_persistenceManager.SetUserSetting("settings.oboarding.prompt.shown", true);
			base.OnClose(result);
		}
	}
}
