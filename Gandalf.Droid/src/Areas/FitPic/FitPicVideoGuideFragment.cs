/*
 * Video-guide page: lays the video view over the whole parent. Once the media player is ready it
 * sizes the view to the screen and aspect-fills it. Playback is tied to the fragment lifecycle: it
 * pauses in OnPause and plays again in OnResume.
 */
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.Extensions;
using Gandalf.Droid.ViewControls;
using Gandalf.FitPic.ViewModels;
using CyveZo.App.Common.Logging;
using System;

namespace Gandalf.Droid.Areas.FitPic
{
    public class FitPicVideoGuideFragment : BaseFitPicFragment<FitPicVideoGuideFragment, FitPicVideoGuideViewModel>
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            // Sizing waits for the player to be ready, since aspect fill needs the loaded video.
            _videoView.OnMediaPlayerReady += VideoView_OnMediaPlayerReady;

            _primaryButton.SetBackgroundColor(Color.White);

            return view;
        }

        protected override void
            SetupVideoConstraints(ConstraintSet constraintSet)
        {
            // All four edges are pinned to the parent, so the video area covers the whole layout.
            constraintSet.Connect(_videoView.Id, ConstraintSet.Top, ConstraintSet.ParentId, ConstraintSet.Top);
            constraintSet.Connect(_videoView.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            constraintSet.Connect(_videoView.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);
            constraintSet.Connect(_videoView.Id, ConstraintSet.Bottom, ConstraintSet.ParentId, ConstraintSet.Bottom);
        }

        private void VideoView_OnMediaPlayerReady(object sender, EventArgs e)
        {
            // The layout parameters are fetched, changed and assigned back, so the view picks up
            // the new size.
            var videoLayout = _videoView.LayoutParameters;

            videoLayout.Width = GetScreenWidth();
            videoLayout.Height = GetScreenHeight();
            _videoView.LayoutParameters = videoLayout;

            _videoView.AspectFill();
        }

        public override void OnPause()
        {
            base.OnPause();
            // Null-conditional because lifecycle calls can come when the video view does not
            // exist.
            _videoView?.PauseVideo();
        }

        public override void OnResume()
        {
            base.OnResume();
            _videoView?.PlayVideo();
        }
    }
}
