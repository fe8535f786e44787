/*
 * Shows the last, free-text step of an NPS flow. Initialize sets the texts and builds an editor
 * seeded with the manager's saved text, so it must run before either command. The primary action
 * closes the dialog and raises a submit event with the typed text. The secondary action closes and
 * raises a go-back event with the same text.
 */
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.ViewModels.Common;
using AppResources = Resources.Strings;
using Gandalf.Managers.NPSManager;
using MvvmCross.Navigation;


namespace Gandalf.ViewModels.NPS
{
    /// <summary>
    /// Last NPS step, where the user types free-text feedback.
    /// </summary>
    public class NPSFreeTextDialogViewModel : NPSBaseDialogViewModel
    {
        public NPSFreeTextDialogViewModel(IMvxNavigationService navigationService, INPSManager npsManager) : base(navigationService, npsManager)
        {

        }

        public EditorViewModel Editor { get; set; }

        /// <summary>
        /// These layout values are fixed constants with no setters.
        /// </summary>
        public float EditorHeight
        {
            get => 153;
        }

        public float EditorMarginSide
        {
            get => 14.5f;
        }

        public float EditorMarginTopBottom
        {
            get => 20f;
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            this.Title.Text = new StringsIds(nameof(AppResources.NPSOpenquestionHeader));
            this.Message.Text = new StringsIds(nameof(AppResources.NPSOpenquestionBody));
            // Editor exists only after this step, so either command would hit a null Editor if it
            // ran earlier. The character limit and the counter both follow the manager's
            // FreeTextCharLimit.
            this.Editor = new EditorViewModel()
            {
                InnerText = this.NPSManager.NPSFreeText,
                PlaceholderText = new StringsIds(nameof(AppResources.NPSOpenquestionField)),
                MaxLength = NPSManager.FreeTextCharLimit,
                ShowCounter = true
            };

            base.PrimaryAction.Label.Text = new StringsIds(nameof(AppResources.ViewAlertsNPSButton2));
            base.SecondaryAction.Label.Text = new StringsIds(nameof(AppResources.ConsentMenuToolbarItemBack));
        }

        protected override Task DoPrimaryCommand()
        {
            // The close task is not awaited, so the event below fires while the dialog may still
            // be closing.
            CloseCommand();

            NPSManager.NPSFlowEvents.RaiseUserSubmittedNPSAnswers(Editor.InnerText);

            return Task.CompletedTask;
        }

        protected override Task DoSecondaryCommand()
        {
            CloseCommand();
            // Passing the text back lets the user's input survive the back step.
            NPSManager.NPSFlowEvents.RaiseGoBackToNPSRatingDetailsDialog(Editor.InnerText);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Both callers discard this task, so a failed close is never observed.
        /// </summary>
        private Task CloseCommand()
        {
            return NavigationService.Close(this);
        }
    }
}
