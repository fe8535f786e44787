/*
 * Plays one sound from the app's assets through a single MediaPlayer, which is loaded, played and
 * finally released by Dispose. Load must be called before Play or PlayAsync; both throw
 * InvalidOperationException if it was not.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Media;
using Android.Content;
using Android.Content.Res;
using Gandalf.Classes;

namespace Gandalf.Droid.Platform.AudioPlayer
{
    public class AudioPlayer : IAudioPlayer
    {
        private MediaPlayer _mediaPlayer;

        public void Load(string folder, string filename)
        {
            _mediaPlayer = new MediaPlayer();
            // The file name is resolved relative to the assets root.
            AssetFileDescriptor fd = Application.Context.Assets.OpenFd(filename);
            _mediaPlayer.SetDataSource(fd.FileDescriptor, fd.StartOffset, fd.Length);
            // The descriptor can be closed once SetDataSource returns, because the player keeps
            // its own reference to the data.
            fd.Close();
            // Prepare runs synchronously and blocks the calling thread until the sound is ready to
            // start.
            _mediaPlayer.Prepare();
            _mediaPlayer.SetVolume(1.0f, 1.0f);
            _mediaPlayer.Looping = false;
        }
        
        public void Play()
        {
            if (_mediaPlayer == null)
            {
                throw new InvalidOperationException("Error: Audio file not loaded.");
            }
            _mediaPlayer.Start();
        }

        public Task PlayAsync()
        {
            if (_mediaPlayer == null)
            {
                throw new InvalidOperationException("Error: Audio file not loaded.");
            }
            var tcs = new TaskCompletionSource<bool>();
            EventHandler onCompletion = null;
            // The handler removes itself on the first completion, so repeated PlayAsync calls do
            // not leave extra handlers on the player.
            onCompletion = (sender, e) =>
            {
                tcs.TrySetResult(true);
                _mediaPlayer.Completion -= onCompletion;
            };
            _mediaPlayer.Completion += onCompletion;
            Play();
            // The task completes when playback reaches the end of the sound; with Looping off,
            // that happens once per play.
            return tcs.Task;
        }
        
        public void Dispose()
        {
            // Any exception from Release or Dispose is caught, so Dispose itself does not throw.
            try
            {
                _mediaPlayer?.Release();
                _mediaPlayer?.Dispose();
                _mediaPlayer = null;
            }
            catch (Exception)
            {
            }
        }
    }
}
