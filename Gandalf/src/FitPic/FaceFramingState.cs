/*
 * Why a face is or is not framed; None is the default zero value.
 */
namespace Gandalf.FitPic;

public enum FaceFramingState
{
    None,
    InPosition,
    TooFar,
    TooClose,
    NotCentered,
    Tilted,
    NoFaceDetected
}
