/*
 * Face detection screen with nothing beyond FitPicBaseFaceDetectionFragment.
 */
using Gandalf.FitPic.ViewModels.FaceDetection;

namespace Gandalf.Droid.Areas.FitPic.CameraView
{
    public class FitPicPatientFaceDetectionFragment : FitPicBaseFaceDetectionFragment
    {
    }
}
