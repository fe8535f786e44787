/*
 * Fragment for the camera-permission screen; all of its behavior comes from its base class.
 */
using Gandalf.FitPic.ViewModels;

namespace Gandalf.Droid.Areas.FitPic.CameraView
{
    public class FitPicAllowCameraPermissionsFragment : BaseFitPicFragment<FitPicAllowCameraPermissionsFragment,FitPicAllowCameraPermissionsViewModel>
    {

    }
}
