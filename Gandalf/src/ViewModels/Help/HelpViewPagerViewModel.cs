/*
 * Shows one help group under a header with a close button. The group is looked up in the shared
 * state manager by the Guid passed at navigation, and closing asks the navigation service to close
 * this view model.
 */
using System.Linq;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using Gandalf.Classes;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Factories;

namespace Gandalf.ViewModels.Help
{
	public class HelpViewPagerViewModel : MvxViewModel<HelpViewModelInitArguments>
	{
		private readonly IMvxNavigationService _navigationService;
		private HelpViewModelInitArguments InitArguments;
		public FrameBackground Background { get; } = new FrameBackground();

		public HelpViewPagerViewModel( IMvxNavigationService navigationService )
		{
			_navigationService = navigationService;

			CloseViewCommand = new MvxCommand(async () =>
			{
				await _navigationService.Close( this );
			});
		}

		/// <summary>
		/// Must run before the view reads Group, HeaderVM or FooterVM, because all three come from
		/// the arguments found here; FooterVM reads straight through Group.
		/// </summary>
		public override void Prepare( HelpViewModelInitArguments parameter )
		{
			var stateManager = Mvx.IoCProvider.GetSingleton<HelpViewModelStateManager>();
			InitArguments = stateManager[parameter.Id];

			Group = InitArguments.HelpGroup;
			HeaderVM = HeaderViewModelFactory.CreateHeader( Group.Header.Text, ColorStyles.Dark );
			// The button gets an empty string id and reuses CloseViewCommand, so tapping it closes
			// this view.
			HeaderVM.AddButton(new StringsIds(), CloseViewCommand, Alignment.Right );
			HeaderVM.ButtonList.FirstOrDefault().Icon.IconName = "icon_close_m";
		}
		private async void GoBack()
		{
			await _navigationService.Close( this );
		}

		public IMvxCommand CloseViewCommand { get; private set; }

		public HelpGroupsViewModel Group { get; set; }

		public FooterViewModel FooterVM
		{
			get { return Group.FooterViewModel; }
		}

		public HeaderViewModel HeaderVM { get; private set; }

	
	}
}
