/*
 * Applies volume, mute and unmute requests to the left and/or right instrument of the current
 * hearing system. Each public method tests the side flags and forwards to a private per-instrument
 * overload, so a request for both sides is handled left first, then right. The private methods
 * read the instrument's volume, change it and assign it back through the property. Setting a level
 * also clears Muted. Unmuting restores the selected program's last known level, or the
 * instrument's default if that is undefined.
 */
using System;
using CyveZo.App.Model;

namespace Gandalf.Managers.VolumeManager
{
    public class VolumeManager : IVolumeManager
    {
        private readonly IHearingModel _hearingModel;

        public VolumeManager(IHearingModel hearingModel)
        {
            _hearingModel = hearingModel ?? throw new ArgumentNullException(nameof(hearingModel));
        }

        /// <summary>
        /// The volume is cast to byte, so in an unchecked context values outside 0 to 255 wrap; for
        /// example, 300 becomes 44.
        /// </summary>
        public void SetMicrophoneVolume(VolumeSide side, int volume)
        {
            if (side.HasLeft())
            {
                SetMicrophoneVolume(CurrentHILeft, volume);
            }

            if (side.HasRight())
            {
                SetMicrophoneVolume(CurrentHIRight, volume);
            }
        }

        public void SetMicrophoneMute(VolumeSide side, bool muted)
        {
            if (side.HasLeft())
            {
                SetMicrophoneMute(CurrentHILeft, muted);
            }

            if (side.HasRight())
            {
                SetMicrophoneMute(CurrentHIRight, muted);
            }
        }

        public void SetMicrophoneUnmute(VolumeSide side)
        {
            if (side.HasLeft())
            {
                SetMicrophoneUnmute(CurrentHILeft);
            }

            if (side.HasRight())
            {
                SetMicrophoneUnmute(CurrentHIRight);
            }
        }

        public void SetDeviceVolume(VolumeSide side, int volume)
        {
            if (side.HasLeft())
            {
                SetDeviceVolume(CurrentHILeft, volume);
            }

            if (side.HasRight())
            {
                SetDeviceVolume(CurrentHIRight, volume);
            }
        }

        public void SetDeviceMute(VolumeSide side, bool muted)
        {
            if (side.HasLeft())
            {
                SetDeviceMute(CurrentHILeft, muted);
            }

            if (side.HasRight())
            {
                SetDeviceMute(CurrentHIRight, muted);
            }
        }

        public void SetDeviceUnmute(VolumeSide side)
        {
            if (side.HasLeft())
            {
                SetDeviceUnmute(CurrentHILeft);
            }

            if (side.HasRight())
            {
                SetDeviceUnmute(CurrentHIRight);
            }
        }

        /// <summary>
        /// Read on every call, so each request goes to whichever hearing system is current at that
        /// moment.
        /// </summary>
        private IHearingInstrument CurrentHILeft => _hearingModel.CurrentHearingSystem.Left;

        private IHearingInstrument CurrentHIRight => _hearingModel.CurrentHearingSystem.Right;

        private void SetMicrophoneVolume(IHearingInstrument hearingInstrument, int volume)
        {
            // Assigned back at the end so the change goes through the instrument's setter rather
            // than staying in a local value.
            var currentMicrophoneVolume = hearingInstrument.MicrophoneVolume;
            currentMicrophoneVolume.Muted = false;
            currentMicrophoneVolume.CurrentVolume = (byte)volume;
            hearingInstrument.MicrophoneVolume = currentMicrophoneVolume;
        }

        /// <summary>
        /// Changes only the flag and keeps the stored level. Passing false here unmutes without
        /// restoring a level, unlike SetMicrophoneUnmute.
        /// </summary>
        private void SetMicrophoneMute(IHearingInstrument hearingInstrument, bool muted)
        {
            var currentMicrophoneVolume = hearingInstrument.MicrophoneVolume;
            currentMicrophoneVolume.Muted = muted;
            hearingInstrument.MicrophoneVolume = currentMicrophoneVolume;
        }

        /// <summary>
        /// Restores the selected program's last known microphone level, using the instrument's
        /// default when that level is undefined. The call to SetMicrophoneVolume also clears Muted.
        /// </summary>
        private void SetMicrophoneUnmute(IHearingInstrument hearingInstrument)
        {
            Volume volumeToPutBackInHIAfterUnmuting = hearingInstrument.SelectedProgram.LastKnownMicrophoneVolume;
            if (volumeToPutBackInHIAfterUnmuting.IsUndefined())
            {
                volumeToPutBackInHIAfterUnmuting = hearingInstrument.DefaultMicrophoneVolume;
            }

            SetMicrophoneVolume(hearingInstrument, volumeToPutBackInHIAfterUnmuting.CurrentVolume);
        }

        /// <summary>
        /// Same read-change-assign pattern as the microphone path, but on DeviceVolume, and the
        /// byte cast applies here too.
        /// </summary>
        private void SetDeviceVolume(IHearingInstrument hearingInstrument, int volume)
        {
            var currentDeviceVolume = hearingInstrument.DeviceVolume;
            currentDeviceVolume.Muted = false;
            currentDeviceVolume.CurrentVolume = (byte)volume;
            hearingInstrument.DeviceVolume = currentDeviceVolume;
        }

        private void SetDeviceMute(IHearingInstrument hearingInstrument, bool muted)
        {
            var currentDeviceVolume = hearingInstrument.DeviceVolume;
            currentDeviceVolume.Muted = muted;
            hearingInstrument.DeviceVolume = currentDeviceVolume;
        }

        /// <summary>
        /// Device counterpart of the microphone unmute, with the same fallback to the default when
        /// the last known level is undefined.
        /// </summary>
        private void SetDeviceUnmute(IHearingInstrument hearingInstrument)
        {
            Volume volumeToPutBackInHIAfterUnmuting = hearingInstrument.SelectedProgram.LastKnownDeviceVolume;
            if (volumeToPutBackInHIAfterUnmuting.IsUndefined())
            {
                volumeToPutBackInHIAfterUnmuting = hearingInstrument.DefaultDeviceVolume;
            }

            SetDeviceVolume(hearingInstrument, volumeToPutBackInHIAfterUnmuting.CurrentVolume);
        }
    }
}
