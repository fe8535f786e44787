/*
 * Face detection screen for the ReferenceFitCandidate fit type, with everything else inherited.
 * Constructing it deletes stored left and right fit info of that type, so each new instance begins
 * without earlier reference candidates.
 */
using Gandalf.FitPic.Interfaces;
using Gandalf.Helpers.Graphics;
using MvvmCross.Navigation;

namespace Gandalf.FitPic.ViewModels.FaceDetection
{
    public class FitPicHCPFaceDetectionViewModel : FitPicFaceDetectionViewModel
    {
        public FitPicHCPFaceDetectionViewModel(IMvxNavigationService navigationService, FenreVioPicManager fitPicManager, FenreVioPicHelperFunctions fitPicHelperFunctions, IEarDetection earDetection, IGraphicsHelper graphicsHelper) : base(navigationService, fitPicManager, fitPicHelperFunctions, earDetection, graphicsHelper)
        {
            FitPicManager.DeleteFitInfo(CyveZo.App.Model.HearingInstrumentSide.Left, FitType.ReferenceFitCandidate);
            FitPicManager.DeleteFitInfo(CyveZo.App.Model.HearingInstrumentSide.Right, FitType.ReferenceFitCandidate);
        }

        public override FitType FitType => FitType.ReferenceFitCandidate;
    }
}
