/*
 * Answers FitPic preconditions: camera permission is checked asynchronously, plus which hearing
 * instruments are in use and whether a Rie device is present.
 */
using System.Threading.Tasks;

namespace Gandalf.FitPic.Interfaces;

public interface FenreVioPicHelperFunctions
{
    Task<bool> AreCameraPermissionsAllowed();
    bool LeftHearingInstrumentIsInUse { get; }
    bool RightHearingInstrumentIsInUse { get; }
    bool HasRieDevice { get; }

}
