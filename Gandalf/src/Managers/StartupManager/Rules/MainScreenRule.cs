/*
 * Shows the main screen as a startup rule, using static flags shared by all instances. It matches
 * when no VoIP session is bound and either the main screen has never been shown or ShowMainScreen
 * has been set to ask for it again.
 */
using System.Threading.Tasks;
using Gandalf.Extensions;
using Gandalf.ViewModels;
using MvvmCross.Navigation;
using Gandalf.Managers.VoipManager;

namespace Gandalf.Managers.StartupManager.Rules
{
	public class MainScreenRule : IRuleAsync
	{
		private readonly IGNPresenter _presenter;
		private readonly IMvxNavigationService _navigationService;
		private readonly IVoipManager _voipManager;

		public static bool ShowMainScreen { get; set; }

		public static bool DidShowMainScreen { get; set; }

		public MainScreenRule(IGNPresenter presenter, IMvxNavigationService navigationService, IVoipManager voipManager)
		{
			_presenter = presenter ?? throw new System.ArgumentNullException(nameof(presenter));
			_navigationService = navigationService ?? throw new System.ArgumentNullException(nameof(navigationService));
			_voipManager = voipManager ?? throw new System.ArgumentNullException(nameof(voipManager));
		}

		public bool ShowInDemoMode => true;
		public bool ShowInEntryFlow => false;

		public Task<bool> IsMatchAsync()
		{
			if(_voipManager.IsBound)
			{
				return Task.FromResult(false);
			}

			// With DidShowMainScreen true and ShowMainScreen false this is false; setting
			// ShowMainScreen to true makes it match once more.
			return Task.FromResult(!DidShowMainScreen || ShowMainScreen);
		}

		public async Task<bool> ExecuteAsync()
		{
			// Flags are updated before navigating, so a check made during the awaited navigation
			// does not match again; true is returned only after the presenter reports the main
			// screen.
			ShowMainScreen = false;
			DidShowMainScreen = true;
			await _navigationService.Navigate<MainViewModel>();

		 	await _presenter.WaitForMainScreen();

			return true;
		}
	}
}
