/*
 * Fixed audio and camera flags, plus a camera stream object passed through untyped.
 */
namespace Gandalf
{
    public class HCPStatus
	{
		public HCPStatus(bool isAudioOn, bool isCameraOn, object cameraStream)
		{
			IsAudioOn = isAudioOn;
			IsCameraOn = isCameraOn;
			CameraStream = cameraStream;
		}

		public bool IsAudioOn { get; }
		public bool IsCameraOn { get; }
		public object CameraStream { get; }
    }
}
