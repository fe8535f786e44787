/*
 * Face detection screen for the CurrentFit fit type, with everything else inherited. Constructing
 * it deletes stored left and right fit info of that type, so each new instance begins without
 * earlier current-fit captures.
 */
using Gandalf.FitPic.Interfaces;
using Gandalf.Helpers.Graphics;
using MvvmCross.Navigation;

namespace Gandalf.FitPic.ViewModels.FaceDetection
{
    public class FitPicPatientFaceDetectionViewModel : FitPicFaceDetectionViewModel
    {
        public FitPicPatientFaceDetectionViewModel(IMvxNavigationService navigationService, FenreVioPicManager fitPicManager, FenreVioPicHelperFunctions fitPicHelperFunctions, IEarDetection earDetection, IGraphicsHelper graphicsHelper) : base(navigationService, fitPicManager, fitPicHelperFunctions, earDetection, graphicsHelper)
        {
            FitPicManager.DeleteFitInfo(CyveZo.App.Model.HearingInstrumentSide.Left, FitType.CurrentFit);
            FitPicManager.DeleteFitInfo(CyveZo.App.Model.HearingInstrumentSide.Right, FitType.CurrentFit);
        }

        public override FitType FitType => FitType.CurrentFit;
    }
}
