/*
 * Shows the follow-up NPS dialog. After base initialization it picks promoter or detractor text
 * from NPSManager.HasHighNPS. It then builds one checkbox for each rating detail the manager
 * returns, preselected from that detail's Selected flag. Continue is enabled only while at least
 * one box is checked, and this is rechecked on every click. Both buttons start closing the dialog
 * and then raise an NPS flow event that carries every checkbox's state and label: continue moves
 * the flow forward, and back returns it to the rating dialog.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.Managers.NPSManager;
using Gandalf.Managers.StartupManager.Rules;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Factories;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using CyveZo.App.Common.Logging;

namespace Gandalf.ViewModels.NPS
{
    public class NPSRatingDetailsDialogViewModel : NPSBaseDialogViewModel
    {
        private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<NPSRatingDetailsDialogViewModel>();

        public NPSRatingDetailsDialogViewModel(IMvxNavigationService navigationService, INPSManager npsManager)
            : base(navigationService, npsManager)
        { }

        public List<CheckboxViewModel> CheckboxList { get; protected set; }
        public float TableTopMargin => 20.0f;
        public float TableRowHeight => 40.0f;

        public override async Task Initialize()
        {
            Logger.Debug("Initialize");
            await base.Initialize();

            Title.Text = new StringsIds("NPSPopupHeader");
            Message.Text = NPSManager.HasHighNPS ? new StringsIds("NPSPromotorPopupTxt") : new StringsIds("NPSDetractorPopupTxt");
            // The list must exist before the enabled check below, because calling Any on a null
            // list throws.
            CreateCheckboxList();

            PrimaryAction.Label.Text = new StringsIds("EntryflowButtonContinue");
            PrimaryAction.Enabled = AreAnyCheckboxesChecked();
            SecondaryAction.Label.Text = new StringsIds("ConsentMenuToolbarItemBack");
        }

        protected override Task DoPrimaryCommand()
        {
            // Closing is started first, and the event is raised without waiting for the close to
            // finish.
            CloseCommand();
            NPSManager.NPSFlowEvents.RaiseUserCheckedNPSRatingDetailsAndContinued(GetCheckboxValues());
            return Task.CompletedTask;
        }

        protected override Task DoSecondaryCommand()
        {
            CloseCommand();
            // The current selections go back with this event, so the rating dialog's side of the
            // flow receives what the user had checked.
            NPSManager.NPSFlowEvents.RaiseGoBackToNPSRatingDialog(GetCheckboxValues());
            return Task.CompletedTask;
        }

        private List<NPSOptions> GetCheckboxValues()
        {
            // Keeps list order and has one entry per checkbox, checked or not, so the receiver
            // gets the full set rather than only the ticked ones.
            return (from c in CheckboxList
                    select new NPSOptions(c.IsChecked, c.Label.Text)).ToList();
        }

        private void CreateCheckboxList()
        {
            CheckboxList = new List<CheckboxViewModel>();
            foreach (var rd in NPSManager.GetRatingDetailsList())
            {
                CheckboxList.Add(CreateCheckbox(rd.DescriptionId, rd.Selected));
            }
        }

        /// <summary>
        /// Virtual, so a subclass can build each checkbox differently. Every checkbox gets the same
        /// click command, which only re-evaluates the continue button.
        /// </summary>
        protected virtual CheckboxViewModel CreateCheckbox(StringsIds description, bool isChecked)
        {
            var checkbox = CheckboxViewModelFactory.CreateCheckbox(description, new MvxCommand(OnCheckboxClicked), ColorStyles.Light);
            checkbox.Label.FontStyle = SharedThemeManager.LightTheme.FontStyles.BodyTextRegular.Aligned(Alignment.Left);
            checkbox.IsChecked = isChecked;

            return checkbox;
        }

        private void OnCheckboxClicked()
        {
            PrimaryAction.Enabled = AreAnyCheckboxesChecked();
            // Changing Enabled on the existing PrimaryAction object does not replace the property,
            // so this notification tells views bound to PrimaryAction to re-read it.
            RaisePropertyChanged(() => PrimaryAction);
        }

        private bool AreAnyCheckboxesChecked()
        {
            return CheckboxList.Any(checkbox => checkbox.IsChecked);
        }

        private Task CloseCommand()
        {
            return NavigationService.Close(this);
        }
    }
}
