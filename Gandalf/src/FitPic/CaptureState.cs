/*
 * Steps of ear photo capture, from framing through ear detection to all ears captured.
 */
namespace Gandalf.FitPic;

public enum CaptureState
{
    Framing,
    Framed,
    EarInPosition,
    EarDetection,
    EarDetectionFailed,
    PostCapture,
    AllEarsCaptured
}
