/*
 * Settings item that shows a spinner popup around every write and can offer an error dialog that
 * lets the user retry. The factory methods decide whether a dialog view model type is stored.
 * Without one, a failed write result is returned as it is. With one, each failure builds that
 * dialog through the IoC container and shows it, and the write is repeated for as long as the
 * dialog's last navigation result is true.
 */
using System;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.ViewModels.Base;
using Gandalf.ViewModels.Common;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Gandalf.ViewModels.SettingsItem
{
	public class SpinnerSettingsItemViewModel : SimpleSettingsItemViewModel
	{
		readonly IMvxNavigationService _navigationService;
		/// <summary>
		/// Null when the item is created by CreateWithoutDialog, which turns off the retry dialog
		/// in WriteValue.
		/// </summary>
		readonly Type _errorDialogMvxViewModelResult;
		readonly StringsIds _spinnerMessage;

		private SpinnerSettingsItemViewModel(
			IMvxNavigationService navigationService,
			IHeaderSettingsItem targetSettings,
			Type errorDialogMvxViewModelResult,
			StringsIds spinnerMessage
		)
		: base(targetSettings)
		{
			_navigationService = navigationService;
			_errorDialogMvxViewModelResult = errorDialogMvxViewModelResult;
			_spinnerMessage = spinnerMessage;
		}

		public static SpinnerSettingsItemViewModel CreateWithDialog<TErrorViewModel>(
			IMvxNavigationService navigationService,
			IHeaderSettingsItem targetSettings,
			StringsIds spinnerMessage
		)
		where TErrorViewModel : IMvxViewModel, IDialogNavigationResultViewModel
		{
			return new SpinnerSettingsItemViewModel(navigationService, targetSettings, typeof(TErrorViewModel), spinnerMessage);
		}

		public static SpinnerSettingsItemViewModel CreateWithoutDialog(
			IMvxNavigationService navigationService,
			IHeaderSettingsItem targetSettings,
			StringsIds spinnerMessage
		)
		{
			return new SpinnerSettingsItemViewModel(navigationService, targetSettings, null, spinnerMessage);
		}

		protected override async Task<bool> WriteValue(Func<Task<bool>> setValue)
		{
			bool result;

			while (true)
			{
				var processingViewModel = await ShowProcessingDialog();

				result = await setValue();

				// The spinner is closed before any error dialog is shown, so the two are never on
				// screen together.
				await StopShowProcessingDialog(processingViewModel);

				if (result || _errorDialogMvxViewModelResult == null)
				{
					break;
				}

				// A new dialog instance is constructed for each failed attempt.
				var dialogViewModel = Mvx.IoCProvider.IoCConstruct(_errorDialogMvxViewModelResult) as IMvxViewModel;

				await _navigationService.Navigate(dialogViewModel);

				// The loop also ends when the dialog does not implement the result interface or
				// returns false; only a true result retries. Example: the first write fails and
				// the dialog returns true, then the second write succeeds and WriteValue returns
				// true.
				if (!(dialogViewModel is IDialogNavigationResultViewModel dialogNavigationResultViewModel)
					|| !await dialogNavigationResultViewModel.GetLastNavigationResult())
				{
					break;
				}
			}

			return result;
		}

		async Task<SpinnerPopup> ShowProcessingDialog()
		{
			return await SpinnerPopup.Show(_navigationService, _spinnerMessage);
		}

		static async Task StopShowProcessingDialog(SpinnerPopup spinnerPopup)
		{
			await spinnerPopup.Close();
		}
	}
}
