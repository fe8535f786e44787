/*
 * Shows the closing FitPic screen with a checkmark image, title and description. Its done button
 * raises the close-flow event, and leaving the view raises the fit-info-updated event.
 */
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.FitPic.Interfaces;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Interfaces;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace Gandalf.FitPic.ViewModels
{
    public class FitPicOutroViewModel : BaseFitPicViewModel
    {
        public FitPicOutroViewModel(IMvxNavigationService navigationService,
        FenreVioPicManager fitPicManager) : base(navigationService, fitPicManager)
        {
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            ImagePath = "fit_pic_checkmark";
            Title.Text = new StringsIds("FitPicOutroViewTitle");
            Description.Text = new StringsIds("FitPicOutroViewDescription");
        }

        protected override Task DoPrimaryCommand()
        {
            FitPicManager.FlowNavigationEvents.RaiseDidSelectCloseFitPicFlow();

            return Task.CompletedTask;
        }

        /// <summary>
        /// The label is fixed to the done text, and the incoming text is ignored.
        /// </summary>
        protected override ButtonViewModel CreatePrimaryButton(IMvxCommand command, StringsIds text)
        {
            return base.CreatePrimaryButton(command, new StringsIds("ProgOverviewButtonDone"));
        }

        /// <summary>
        /// Raises the event each time the view disappears, whether or not the done button was
        /// pressed; the base implementation is not called.
        /// </summary>
        public override void ViewDisappeared()
        {
            FitPicManager.FlowNavigationEvents.RaiseDidUpdateFitInfo();
        }
    }
}
