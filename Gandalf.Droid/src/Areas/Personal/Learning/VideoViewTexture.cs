/*
 * Plays a video from the app's assets on a TextureView that is its own surface listener. When the
 * texture becomes available, the view wraps it in a Surface and sets up a MediaPlayer on it,
 * provided a source name was set beforehand. Once prepared, the player either starts or seeks to
 * its first frame, depending on AutoPlay, and raises OnMediaPlayerReady; reaching the end raises
 * VideoFinishedPlaying. A player error resets the player, and the next PlayVideo rebuilds it.
 * Detaching from the window releases the player, and AspectFill enlarges the view so the video
 * covers its original bounds.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.CoordinatorLayout.Widget;
using AndroidX.DrawerLayout.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager.Widget;
using System;

namespace Gandalf.Droid.Areas.Personal.Learning
{
    public class VideoViewTexture : TextureView, TextureView.ISurfaceTextureListener
    {
        private MediaPlayer _mediaPlayer;
        /// <summary>
        /// Asset path of the video. It must be set before the surface becomes available, because
        /// setup does nothing without it.
        /// </summary>
        private string _videoSource;
        private Android.Content.Res.AssetFileDescriptor _descriptor;
        /// <summary>
        /// Set by the error handler. It makes the next PlayVideo set the player up again instead of
        /// calling Start.
        /// </summary>
        private bool _errorRaised = false;
        private Surface _surface;

        public event EventHandler OnMediaPlayerReady;

        public bool AutoPlay { get; set; } = true;

        public bool Looping { get; set; } = true;

        public VideoViewTexture(Context context) : base(context)
        {
            Initialize();
        }

        public VideoViewTexture(Context context, IAttributeSet attrs)
            : base(context, attrs, 0)
        {
            Initialize();
        }


        public VideoViewTexture(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            Initialize();
        }

        private void Initialize() { this.SurfaceTextureListener = this; }

        // Set video source
        public void SetSourceVideo(string videoName) { _videoSource = videoName; }

        // Play and Pause video
        public void PlayVideo()
        {
            // A null player compares as null, not false, so nothing happens before setup; a player
            // that is already playing is also left alone.
            if (_mediaPlayer?.IsPlaying == false)
            {
                if (_errorRaised)
                {
                    // After an error, the reset player is set up again with the same source, and
                    // an extra Prepared handler starts it once preparation finishes.
                    SetupMediaPlayer();
                    _errorRaised = false;
                    _mediaPlayer.Prepared += (sender, args) => { _mediaPlayer.Start(); };
                    return;
                }
                _mediaPlayer.Start();
            }
        }

        public void PauseVideo()
        {
            if (_mediaPlayer?.IsPlaying == true) { _mediaPlayer.Pause(); }
        }

        public event EventHandler VideoFinishedPlaying;

        private void SetupMediaPlayer()
        {
            // With no source, no player is created and every later call on the player is skipped.
            if (_videoSource == null) { return; }
            if (_mediaPlayer is null) { _mediaPlayer = new MediaPlayer(); }

            _mediaPlayer.SetSurface(_surface);
            _descriptor = this.Context.Assets.OpenFd(_videoSource);
            // The start offset and length pick the video's bytes out of the asset file that the
            // descriptor opens.
            _mediaPlayer.SetDataSource(_descriptor.FileDescriptor, _descriptor.StartOffset, _descriptor.Length);
            _mediaPlayer.Looping = Looping;
            // Preparation is asynchronous, so the handlers attached just below are in place before
            // its events arrive.
            _mediaPlayer.PrepareAsync();

            _mediaPlayer.Error += (sender, args) =>
            {
                _errorRaised = true;
                // Reset puts the player back into the idle state, without a data source; the flag
                // makes PlayVideo run setup again.
                _mediaPlayer.Reset();
            };

            _mediaPlayer.Prepared += (sender, args) =>
            {
                // Without autoplay, seeking to 1 ms brings up a frame without starting playback.
                if (AutoPlay) { _mediaPlayer.Start(); }
                else { _mediaPlayer.SeekTo(1); }
                OnMediaPlayerReady?.Invoke(this, new System.EventArgs());
            };

            _mediaPlayer.Completion += (sender, args) =>
            {
                VideoFinishedPlaying?.Invoke(this, null);
            };
        }

        public void OnSurfaceTextureAvailable(Android.Graphics.SurfaceTexture surfaceTexture, int width, int height)
        {
            _surface = new Surface(surfaceTexture);
            SetupMediaPlayer();
        }

        protected override void OnDetachedFromWindow()
        {
            if (_mediaPlayer is not null)
            {
                // Once the player is released and the field nulled, PlayVideo and PauseVideo do
                // nothing until a newly available surface creates a new player.
                _mediaPlayer.Release();
                _mediaPlayer = null;
            }

            base.OnDetachedFromWindow();
        }

        public bool OnSurfaceTextureDestroyed(SurfaceTexture surface)
        {
            // The texture is released here, and returning true tells the TextureView that no more
            // rendering goes to it.
            surface.Release();
            return true;
        }

        public void OnSurfaceTextureSizeChanged(Android.Graphics.SurfaceTexture surface, int width, int height)
        {
        }

        public void OnSurfaceTextureUpdated(Android.Graphics.SurfaceTexture surface)
        {
        }

        public void AspectFill()
        {
            // The layout parameters must hold pixel sizes, and the player must exist with a known
            // video size.
            int width = this.LayoutParameters.Width;
            int height = this.LayoutParameters.Height;
            float viewAspect = (float)width / height;

            int videoWidth = _mediaPlayer.VideoWidth;
            int videoHeight = _mediaPlayer.VideoHeight;
            float videoAspect = (float)videoWidth / videoHeight;

            var videoParams = this.LayoutParameters;
            videoParams.Width = width;
            videoParams.Height = height;

            // Example: for a 1000x1000 view (aspect 1) and a 1920x1080 video (about 1.78), the
            // else branch widens the view to 1777 and keeps the height at 1000.
            if (videoAspect < viewAspect)
            {
                videoParams.Height = (int)((float)height * ((float)viewAspect / (float)videoAspect));
            }
            else
            {
                videoParams.Width = (int)((float)width * ((float)videoAspect / (float)viewAspect));
            }

            // The offset centres the enlarged view over the old bounds. In the example, cx = x +
            // (1000 - 1777) / 2 = x - 388.5, so the overflow is split equally on both sides.
            var cx = this.GetX() + ((width - videoParams.Width) / (float)2);
            var cy = this.GetY() + ((height - videoParams.Height) / (float)2);

            this.LayoutParameters = videoParams;
            this.SetX(cx);
            this.SetY(cy);
        }
    }
}
