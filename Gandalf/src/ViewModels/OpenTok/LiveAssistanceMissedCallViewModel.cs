/*
 * Shows a notice about a missed live assistance session as a startup-rule dialog. Execute reads
 * the stored session timestamp, puts it into the dialog title and offers one OK button. Pressing
 * OK clears the stored timestamp and raises OnCompletion with false.
 */
using Gandalf.Classes;
using Gandalf.Managers.StartupManager.Rules;
using MvvmCross.ViewModels;
using Persistence;
using System;
using System.Globalization;

namespace Gandalf.ViewModels.OpenTok
{
    public class LiveAssistanceMissedCallViewModel : MvxViewModel, IRuleShowDialog<bool>, IRuleCompletion<bool>
    {
        /// <summary>
        /// Raised only from the OK button command, and always with false.
        /// </summary>
        public event EventHandler<bool> OnCompletion;
        private readonly IPersistenceManager _persistenceManager;

        public LiveAssistanceMissedCallViewModel(IPersistenceManager persistenceManager)
        {
            _persistenceManager = persistenceManager ?? throw new ArgumentNullException(nameof(persistenceManager));
        }
        public void Execute() 
        {
            var buttonOK = DialogViewModelInitArguments.CreateDefaultButton(new StringsIds("ROSNewRSRButtonOk"), new MvvmCross.Commands.MvxCommand(() =>
            {
                // The timestamp is cleared before completion is signalled, so the same missed
                // session does not produce the notice again.
                _persistenceManager.SetUserSetting("settings.la.missedCall.timestamp", string.Empty);
                this.OnCompletion?.Invoke(this, false);
            }), true);


            // The setting must hold a date that DateTime.Parse accepts under invariant culture;
            // otherwise Parse throws before any dialog is shown.
            var lastSessionDate = DateTime.Parse(_persistenceManager.GetUserSettingAsString("settings.la.missedCall.timestamp"), CultureInfo.InvariantCulture);

            // The title's placeholder gets the date as day-month-year followed by 24-hour time.
            DialogViewModel.ShowDialog(
                new StringsIds("AssistLiveAlertTitle").Replace("{MissedSession.datetime}", lastSessionDate.ToString("dd-MM-yyyy, HH:mm")),
                new StringsIds("AssistLiveAlertBodyText"),
                new DialogButtonViewModel[] { buttonOK },
                float.NaN,
                DialogPlacement.NotSet,
                null,
                false,
                null,
                true,
                GNOrientation.Horizontal,
                UITestIDs.DialogBoxDemoModePricePoint,
                new ViewModels.Common.IconViewModel { IconName = "live_assistance", NormalColor = SharedThemeManager.LightTheme.Element }, true, false);
        }
    }
}
