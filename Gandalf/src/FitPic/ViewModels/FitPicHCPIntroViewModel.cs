/*
 * Sets up the FitPic introduction screen with a main image, a title and three icon steps. The
 * primary button, always labelled with the start text, raises the start-on-intro event and does no
 * navigation itself.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.FitPic.Interfaces;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Interfaces;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace Gandalf.FitPic.ViewModels
{
    public class FitPicHCPIntroViewModel : BaseFitPicStepsViewModel
    {
        public FitPicHCPIntroViewModel(IMvxNavigationService navigationService, FenreVioPicManager fitPicManager) : base(navigationService, fitPicManager)
        {
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            ImagePath = "fit_pic_main";
            PrimaryActionVisible = true;

            // The three steps appear in the order given here, each pairing an icon image with its
            // text.
            Steps = new ObservableCollection<StepModel>
            {
                StepModel.CreateStepModelWithImage("fit_pic_check_mark", new StringsIds("FitPicActivateFitPicGuideGetHelpStep")),
                StepModel.CreateStepModelWithImage("fit_pic_camera_icon", new StringsIds("FitPicActivateFitPicGuideTakePhotoStep")),
                StepModel.CreateStepModelWithImage("fit_pic_save_icon", new StringsIds("FitPicActivateFitPicGuideSavePhotoStep"))
            };
            Title.Text = new StringsIds("FitPicActivateFitPicGuideTitle");
        }

        protected override Task DoPrimaryCommand()
        {
            FitPicManager.FlowNavigationEvents.RaiseDidSelectStartOnIntroPage();

            return Task.CompletedTask;
        }

        /// <summary>
        /// The incoming text is ignored, so the label stays the same whatever the base passes in.
        /// </summary>
        protected override ButtonViewModel CreatePrimaryButton(IMvxCommand command, StringsIds text)
        {
            return base.CreatePrimaryButton(command, new StringsIds("ConsentPopupToolbarItemStart"));
        }
    }
}
