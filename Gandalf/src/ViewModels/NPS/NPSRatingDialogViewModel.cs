/*
 * Shows the NPS score dialog, with low and high end labels and fixed margins and height for the
 * score bar. The score starts from NPSManager.SelectedScore. NoScore (-1) means nothing has been
 * picked and keeps continue disabled, while any higher score enables it. Continue starts closing
 * the dialog and raises an event with the chosen score; the secondary button closes the dialog and
 * raises the not-now event instead.
 */
using System;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.Managers.NPSManager;
using Gandalf.ViewModels.Common;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace Gandalf.ViewModels.NPS
{
    public class NPSRatingDialogViewModel : NPSBaseDialogViewModel
    {
        public event EventHandler<bool> OnCompletion;

        public NPSRatingDialogViewModel(IMvxNavigationService navigationService, INPSManager npsManager)
            : base(navigationService, npsManager)
        { }

        public override async Task Initialize()
        {
            await base.Initialize();

            // This assignment goes through the setter, which writes PrimaryAction.Enabled, so
            // PrimaryAction must already be set by this point.
            SelectedScore = NPSManager.SelectedScore;
            Title.Text = new StringsIds("ViewAlertsNPSHeader");
            Message.Text = new StringsIds("ViewAlertsNPSBody");

            PrimaryAction.Label.Text = new StringsIds("EntryflowButtonContinue");
            PrimaryAction.Enabled = _selectedScore > NoScore;
            SecondaryAction.Label.Text = new StringsIds("ViewAlertsNPSButton1");

            MinLabel = new LabelViewModel()
            {
                Text = new StringsIds("ViewAlertsNPSHate"),
                FontStyle = SharedThemeManager.LightTheme.FontStyles.BodyTextFootnote
            };

            MaxLabel = new LabelViewModel()
            {
                Text = new StringsIds("ViewAlertsNPSLove"),
                FontStyle = SharedThemeManager.LightTheme.FontStyles.BodyTextFootnote
            };
        }

        public LabelViewModel MinLabel { get; set; }

        public LabelViewModel MaxLabel { get; set; }

        public PelnoDor LabelBackgroundColor => SharedThemeManager.LightTheme.BackgroundDialog;

        /// <summary>
        /// Sentinel value for no selection, used by the setter's comparison: -1 disables continue,
        /// while 0 or anything above enables it.
        /// </summary>
        public const int NoScore = -1;
        public const int MaxScore = 10;

        public float ProgressBarTopMargin => 30.0f;
        public float ProgressBarLeftMargin => 13.5f;
        public float ProgressBarRightMargin => 13.5f;
        public float ProgressBarHeight => 28.0f;

        public float MinLabelTopMargin => 5.0f;
        public float MinLabelLeftMargin => 10.0f;

        public float MaxLabelTopMargin => 5.0f;
        public float MaxLabelRightMargin => 10.0f;

        private int _selectedScore;
        public int SelectedScore
        {
            get => _selectedScore;
            // Enabled is written and announced before the new score is stored, so it follows the
            // incoming value. For example, setting 7 enables continue, and setting -1 again
            // disables it.
            set
            {
                PrimaryAction.Enabled = value > NoScore;
                RaisePropertyChanged(() => PrimaryAction);
                SetProperty(ref _selectedScore, value);
            }
        }

        protected override Task DoPrimaryCommand()
        {
            // Closing is started first, and the selected score is then sent with the continue
            // event without waiting for the close to finish.
            CloseCommand();
            NPSManager.NPSFlowEvents.RaiseUserSelectedNPSRatingAndContinued(SelectedScore);
            return Task.CompletedTask;
        }

        protected override Task DoSecondaryCommand()
        {
            CloseCommand();
            NPSManager.NPSFlowEvents.RaiseUserClickedNotNow();
            return Task.CompletedTask;
        }

        private Task CloseCommand()
        {
            return NavigationService.Close(this);
        }
    }
}
