/*
 * Declares a side flag set and a contract that sets volume, mute and unmute for the microphone and
 * the device on a given side.
 */
using System;

namespace Gandalf.Managers.VolumeManager
{
    [Flags]
    public enum VolumeSide
    {
        Unknown = 0x0,
        Left = 0x1,
        Right = 0x2,
        /// <summary>
        /// All is Left | Right (0x1 | 0x2 = 0x3), so a flag test for Left or for Right holds for
        /// All, while Unknown (0) matches neither.
        /// </summary>
        All = 0x3,

    }

    public interface IVolumeManager
    {
        void SetMicrophoneVolume(VolumeSide side, int volume);
        void SetMicrophoneMute(VolumeSide side, bool muted);
        void SetMicrophoneUnmute(VolumeSide side);

        void SetDeviceVolume(VolumeSide side, int volume);
        void SetDeviceMute(VolumeSide side, bool muted);

        void SetDeviceUnmute(VolumeSide side);
    }
}
