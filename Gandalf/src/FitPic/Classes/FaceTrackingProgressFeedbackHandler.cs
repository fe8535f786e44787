/*
 * Turns face-tracking progress into stepped beeps and vibrations, and plays separate countdown and
 * shutter cues. The constructor resolves a vibration service and one audio player per step from
 * the MvvmCross IoC container and preloads each sound from the Assets folder.
 * UpdateProgressFeedback reacts only when the rounded step index changes, so repeated calls within
 * one step stay silent. Dispose releases the vibration service and any step players that implement
 * IDisposable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Gandalf.Classes;
using MvvmCross;

namespace Gandalf.FitPic.Classes
{
    public class FaceTrackingProgressFeedbackHandler : IDisposable
    {
        private readonly int _numberOfSteps;
        private const string SoundFolder = "Assets";

        private readonly IVibration _vibration;
        private readonly IList<IAudioPlayer> _audioPlayers;
        private readonly IAudioPlayer _audioPlayerCameraCountdown;
        private readonly IAudioPlayer _audioPlayerCameraShutter;
        private int _currentIndex;

        private readonly IList<string> _soundFiles = new List<string> { "camera_beep_1.mp3", "camera_beep_3.mp3", "camera_beep_5.mp3", "camera_beep_7.mp3", "camera_beep_8.mp3" };

        public FaceTrackingProgressFeedbackHandler(int steps)
        {
            _numberOfSteps = steps;
            _vibration = Mvx.IoCProvider.Resolve<IVibration>();

            // Reverse then Take uses the last files first: with 3 steps the list holds
            // camera_beep_8, camera_beep_7, camera_beep_5, so step 1 plays beep_8. A step count
            // above 5 still yields only 5 players.
            _audioPlayers = _soundFiles.Reverse().Take(_numberOfSteps).Select(s =>
            {
                var audioPlayer = Mvx.IoCProvider.Resolve<IAudioPlayer>();
                audioPlayer.Load(SoundFolder, s);
                return audioPlayer;
            }).ToList();

            _audioPlayerCameraCountdown = Mvx.IoCProvider.Resolve<IAudioPlayer>();
            _audioPlayerCameraCountdown.Load(SoundFolder, "camera_countdown_imminent_haptic.mp3");

            _audioPlayerCameraShutter = Mvx.IoCProvider.Resolve<IAudioPlayer>();
            _audioPlayerCameraShutter.Load(SoundFolder, "camera_shutter_haptic.mp3");
        }

        public void FailedFeedback(bool haptic)
        {
            Vibrate(haptic, VibrationStyle.Error);
        }

        public void FramedFeedback(bool haptic)
        {
            Vibrate(haptic, VibrationStyle.Heavy);
        }

        private void Vibrate(bool haptic, VibrationStyle style)
        {
            if (haptic)
            {
                _vibration.Vibrate(style);
            }
        }

        public void UpdateProgressFeedback(float progress, bool muted, bool haptic)
        {
            // Math.Round rounds halves to even, e.g. 3 steps at progress 0.5 gives 1.5 → 2, and
            // 0.7 gives 2.1 → 2.
            var calculatedIndex = (int)Math.Round(_numberOfSteps * progress);

            // _currentIndex starts at 0, so progress that rounds to zero on the first call
            // produces no feedback.
            if (calculatedIndex == _currentIndex) return;

            _currentIndex = calculatedIndex;

            if (muted == false && calculatedIndex != 0)
            {
                // Step n plays player n-1. Math.Abs covers negative progress, and
                // ElementAtOrDefault with ?. skips indexes past the list, e.g. progress above 1.
                _audioPlayers.ElementAtOrDefault(Math.Abs(calculatedIndex) - 1)?.Play();
            }

            // Vibration fires on every step change, including a drop back to step 0, regardless of
            // muting.
            if (haptic)
            {
                _vibration.Vibrate(VibrationStyle.Heavy);
            }
        }

        public Task PlayCameraCountdownAsync(bool muted, bool haptic)
        {
            if (haptic)
            {
                _vibration.Vibrate(VibrationStyle.Medium);
            }

            return muted ? Task.CompletedTask : _audioPlayerCameraCountdown.PlayAsync();
        }

        public Task PlayCameraShutterAsync(bool muted, bool haptic)
        {
            if (haptic)
            {
                _vibration.Vibrate(VibrationStyle.Medium);
            }

            return muted ? Task.CompletedTask : _audioPlayerCameraShutter.PlayAsync();
        }

        public void Dispose()
        {
            (_vibration as IDisposable)?.Dispose();

            foreach (var audioPlayer in _audioPlayers.OfType<IDisposable>())
            {
                audioPlayer.Dispose();
            }

            _audioPlayers.Clear();
        }
    }
}
