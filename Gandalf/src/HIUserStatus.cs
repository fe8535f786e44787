/*
 * Fixed pair of audio and camera flags, set at construction.
 */
namespace Gandalf
{
    public class HIUserStatus
	{
		public HIUserStatus(bool isAudioOn, bool isCameraOn)
		{
			IsAudioOn = isAudioOn;
			IsCameraOn = isCameraOn;
		}

		public bool IsAudioOn { get; }
		public bool IsCameraOn { get; }
	}
}
