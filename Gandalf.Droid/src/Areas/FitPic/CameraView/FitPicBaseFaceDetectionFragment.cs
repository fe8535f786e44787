/*
 * Hosts the face detection camera screen. It shows a live camera preview with a viewfinder, and a
 * center dot that may have head-turning progress circles on each side. It also has a fading hint
 * label and a mute button, all placed with a ConstraintSet. OnCreate builds the camera feed and
 * head-turn animator, CreateControls builds the views, and Bind ties them to
 * FitPicFaceDetectionViewModel. OnViewCreated then creates the image analyzer and starts the feed
 * on the preview's surface. From then on, bound view-model values drive the screen, and every
 * viewfinder layout change passes its normalized center to the analyzer as the focus point.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Graphics.Drawables;
using Android.Views;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Graphics;
using AndroidX.Lifecycle;
using Gandalf.Droid.Areas.FitPic.FaceDetection;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Helpers;
using Gandalf.Droid.Helpers.Graphics;
using Gandalf.Droid.Shared.MvxBindings;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.FitPic;
using Gandalf.FitPic.ViewModels.FaceDetection;
using Color = Android.Graphics.Color;
using Math = System.Math;
using PointF = Android.Graphics.PointF;
using static Android.Views.View;

namespace Gandalf.Droid.Areas.FitPic.CameraView
{
    public class FitPicBaseFaceDetectionFragment : BaseFitPicFragment<FitPicBaseFaceDetectionFragment, FitPicFaceDetectionViewModel>
    {
        /// <summary>
        /// Side of the mute button in dp, converted to pixels in CreateMuteButton; half of it, 25,
        /// is passed as the background corner radius.
        /// </summary>
        private const float MuteButtonSize = 50;
        /// <summary>
        /// Corner radius shared by the description and hint backgrounds, passed through GetPxValue
        /// before use.
        /// </summary>
        private const int CornerRadius = 15;

        /// <summary>
        /// Kept in a field because OnViewCreated takes its SurfaceProvider and most other views are
        /// constrained to it.
        /// </summary>
        private AndroidX.Camera.View.PreviewView _cameraPreviewView;

        private ViewFinder _viewFinder;
        
        private Android.Views.View _centerDot;
        
        /// <summary>
        /// Null when the view model's LeftEar.ShouldDetect is false, because CreateLeftEarControls
        /// then yields nothing; this is why HeadTurningProgress uses null-conditional calls.
        /// </summary>
        private HeadTurningProgressCircles _leftHeadTurningProgress;
        private CircularImageView _leftEarImage;
        
        /// <summary>
        /// Null when RightEar.ShouldDetect is false, for the same reason as the left-side fields.
        /// </summary>
        private HeadTurningProgressCircles _rightHeadTurningProgress;
        private CircularImageView _rightEarImage;
        
        private LabelControl _hintLabel;
        
        private ButtonControl _muteButton;

        private TurnYourHeadAnimator _turnYourHeadAnimator;

        /// <summary>
        /// The feed is created in OnCreate; the analyzer only in OnViewCreated, because it needs
        /// both the view model and the feed's ImageCapture.
        /// </summary>
        private CameraSurfaceFeed _cameraFeed;
        private DroidImageAnalyzer _imageAnalyser;

        private float _headTurningProgress = 0;
        /// <summary>
        /// Signed progress: negative values fill the left circles, positive values the right ones,
        /// and the other side gets zero. For example -0.4 gives the left circles 0.4 and the right
        /// 0, while 0.7 gives the left 0 and the right 0.7.
        /// </summary>
        public float HeadTurningProgress
        {
            get => _headTurningProgress;
            set => this.SetProperty(ref _headTurningProgress, value, headTurningProgress =>
            {
                _leftHeadTurningProgress?.SetProgress(-Math.Min(headTurningProgress, 0));
                _rightHeadTurningProgress?.SetProgress(Math.Max(headTurningProgress, 0));
            });
        }

        /// <summary>
        /// Starts false to match the hint label's initial alpha of 0.
        /// </summary>
        private bool _hintVisible = false;

        public bool HintVisible
        {
            get => _hintVisible;
            set => this.SetProperty(ref _hintVisible, value, AnimateHintVisibility);
        }

        /// <summary>
        /// Fades the hint label to fully opaque or fully transparent over 300 ms, and on the way in
        /// also runs the Scale step with 1.2 and 1 over 300 ms. Does nothing before the label has
        /// been created.
        /// </summary>
        private void AnimateHintVisibility(bool isVisible)
        {
            if (_hintLabel == null) return;

            var alpha = isVisible ? 1.0f : 0.0f;
            var animation = _hintLabel.Animate().Alpha(alpha).SetDuration(300);
            
            if (HintVisible)
                animation.Scale(1.2f, 1f, 300);
        }

        private CaptureState _captureState = CaptureState.Framing;

        public CaptureState CaptureState
        {
            get => _captureState;
            // Any state other than Framing shows the viewfinder as locked. This assumes the
            // viewfinder already exists, so the binding must not fire before the controls are
            // created.
            set => this.SetProperty(ref _captureState, value, state =>
            {
                _viewFinder.SetState(state == CaptureState.Framing
                    ? ViewFinder.State.Searching
                    : ViewFinder.State.Locked);
            });
        }

        /// <summary>
        /// Runs on each viewfinder layout pass, so the analyzer's focus point follows the
        /// viewfinder's center whenever its size or position changes. It relies on _imageAnalyser
        /// having been created in OnViewCreated.
        /// </summary>
        private void OnViewFinderLayoutChanged(object sender, View.LayoutChangeEventArgs e)
        {
            _imageAnalyser.SetNormalizedFocusPoint(_viewFinder.NormalizedCenter);
        }

        /// <summary>
        /// Creates the feed and animator before any view is built, because CreateControls and
        /// SetupConstraints call into _turnYourHeadAnimator.
        /// </summary>
        public override void OnCreate(Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);

            _cameraFeed = new CameraSurfaceFeed();
            _turnYourHeadAnimator = new TurnYourHeadAnimator(Context);
        }

        /// <summary>
        /// Needs the controls to exist already. The analyzer is built from the view model and the
        /// feed's ImageCapture, then the feed is attached to the activity with the preview's
        /// surface provider and the analyzer. Finally the viewfinder starts in Searching.
        /// </summary>
        public override void OnViewCreated(View view, Android.OS.Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            
            _imageAnalyser = new DroidImageAnalyzer(ViewModel, _cameraFeed.ImageCapture);
            
            _cameraFeed.AttachAndStart(Activity, _cameraPreviewView.SurfaceProvider, _imageAnalyser);
            _viewFinder.SetState(ViewFinder.State.Searching);
        }

        /// <summary>
        /// Removes the LayoutChange handler added in CreateViewFinder, so the viewfinder no longer
        /// calls back into this fragment.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            _viewFinder.LayoutChange -= OnViewFinderLayoutChanged;
        }

        /// <summary>
        /// Order in the sequence is preview, animator views, viewfinder, dot, ear controls, hint,
        /// then mute button; in a ViewGroup, children added later draw over earlier ones at equal
        /// elevation. The plain Create methods run while this chain is built. The ear-control
        /// iterators run, and assign their fields, only when the sequence is enumerated, which must
        /// happen before Bind and SetupConstraints read those fields.
        /// </summary>
        protected override IEnumerable<View> CreateControls(Android.Content.Context context)
        {
            return base.CreateControls(context)
                .Append(CreatePreviewView(context))
                .Concat(_turnYourHeadAnimator.CreateViews(context))
                
                .Append(CreateViewFinder(context))
                .Append(CreateCenterDot(context))
                
                .Concat(CreateLeftEarControls(context))
                .Concat(CreateRightEarControls(context))
                
                .Append(CreateHintLabel(context))
                .Append(CreateMuteButton(context));
        }

        /// <summary>
        /// A 0 by 0 size is match-constraint in a ConstraintLayout, so SetupDescriptionConstraints
        /// alone decides the description's size. Its background is a rounded rectangle in the view
        /// model's background color.
        /// </summary>
        protected override View CreateDescriptionControl(Android.Content.Context context)
        {
            var descriptionControl = base.CreateDescriptionControl(context);
            descriptionControl.LayoutParameters = new ViewGroup.LayoutParams(0, 0);
            
            descriptionControl.Background = AndroidDrawables.RoundedDrawable(ViewModel.BackgroundColor.ToDroidColor().ToArgb(), context.GetPxValue(CornerRadius));
            return descriptionControl;
        }

        private AndroidX.Camera.View.PreviewView CreatePreviewView(Android.Content.Context context)
        {
            return _cameraPreviewView = new AndroidX.Camera.View.PreviewView(context)
            {
                Id = GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, 0),
            };
        }

        /// <summary>
        /// Subscribes OnViewFinderLayoutChanged here; OnDestroy removes the subscription.
        /// </summary>
        private View CreateViewFinder(Android.Content.Context context)
        {
            _viewFinder = new ViewFinder(context)
            {
                Id = GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, 0),
            };
            _viewFinder.LayoutChange += OnViewFinderLayoutChanged;

            return _viewFinder;
        }

        /// <summary>
        /// A white circle sized by ConstrainCenterDot; the hint label and the head-turning circles
        /// are positioned around it.
        /// </summary>
        private View CreateCenterDot(Android.Content.Context context)
        {
            _centerDot = new View(context)
            {
                Id = GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, 0),
            };
            
            _centerDot.Background = AndroidDrawables.Circle(Android.Graphics.Color.White);
            
            return _centerDot;
        }

        /// <summary>
        /// Yields the progress circles and then the ear image, or nothing when the left ear is not
        /// detected, leaving both fields null. As an iterator, none of this runs until the sequence
        /// is enumerated.
        /// </summary>
        private IEnumerable<View> CreateLeftEarControls(Android.Content.Context context)
        {
            if (!ViewModel.LeftEar.ShouldDetect)
                yield break;
        
            yield return _leftHeadTurningProgress = new HeadTurningProgressCircles(
                    context,
                    HeadTurningProgressCircles.Side.Left,
                    ViewModel.FaceTrackingFillColor,
                    ViewModel.FaceTrackingProgressColor,
                    ViewModel.FaceTrackingStrokeColor
                )
            {
                Id = GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, 0),
            };
            yield return _leftEarImage = new CircularImageView(context, Color.White, 10, ViewModel.LeftEar.ShortText, Color.White, 20)
            {
                Id = GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, 0),
            };
        }

        /// <summary>
        /// Mirror of CreateLeftEarControls for the right side.
        /// </summary>
        private IEnumerable<View> CreateRightEarControls(Android.Content.Context context)
        {
            if (!ViewModel.RightEar.ShouldDetect)
                yield break;
        
            yield return _rightHeadTurningProgress = new HeadTurningProgressCircles(
                    context,
                    HeadTurningProgressCircles.Side.Right,
                    ViewModel.FaceTrackingFillColor,
                    ViewModel.FaceTrackingProgressColor,
                    ViewModel.FaceTrackingStrokeColor
                )
            {
                Id = GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, 0),
            };
            yield return _rightEarImage = new CircularImageView(context, Color.White, 10, ViewModel.RightEar.ShortText, Color.White, 20)
            {
                Id = GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(0, 0),
            };
        }

        /// <summary>
        /// Wrap-content label with 15 dp horizontal and 5 dp vertical padding converted to pixels,
        /// for example 30 and 10 px at density 2. It starts transparent, and HintVisible fades it
        /// in.
        /// </summary>
        private View CreateHintLabel(Android.Content.Context context)
        {
            _hintLabel = new LabelControl(context)
            {
                Id = GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
            };
            
            var horizontalPadding = (int) Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, 15, Resources.DisplayMetrics);
            var verticalPadding = (int) Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, 5, Resources.DisplayMetrics);
            _hintLabel.SetPadding(horizontalPadding, verticalPadding, horizontalPadding, verticalPadding);
            
            _hintLabel.Background = AndroidDrawables.RoundedDrawable(
                ViewModel.BackgroundColor.ToDroidColor().ToArgb(),
                Context.GetPxValue(CornerRadius)
            );

            _hintLabel.Alpha = 0f;

            return _hintLabel;
        }

        /// <summary>
        /// A square 50 dp on a side, for example 150 px at density 3, with a black-tinted icon and
        /// a rounded background whose radius is half the side.
        /// </summary>
        private View CreateMuteButton(Android.Content.Context context)
        {
            var size = (int) Android.Util.TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, MuteButtonSize, context.Resources.DisplayMetrics);
            _muteButton = new ButtonControl(context)
            {
                Id = GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(size, size)
            };

            _muteButton.Icon.TintImage(Color.Black);
            _muteButton.Background = AndroidDrawables.RoundedDrawable(
                ViewModel.BackgroundColor.ToDroidColor().ToArgb(),
                Context.GetPxValue(MuteButtonSize / 2)
            );

            return _muteButton;
        }

        /// <summary>
        /// These bindings read the control fields, so they must run after the CreateControls
        /// sequence has been enumerated.
        /// </summary>
        protected override void Bind(MvvmCross.Binding.BindingContext.MvxFluentBindingDescriptionSet<FitPicBaseFaceDetectionFragment, FitPicFaceDetectionViewModel> set)
        {
            base.Bind(set);
            
            // ImageSrc and Click are bound by name; both the icon and the command come from the
            // view model.
            set.Bind(_muteButton).For("ImageSrc").To(vm => vm.MuteButtonIcon);
            set.Bind(_muteButton).For("Click").To(vm => vm.MuteButtonCommand);

            set.Bind(_hintLabel).To(vm => vm.Hint);
            // Hint.Enabled drives the fade through HintVisible, separately from the hint content
            // bound just above.
            set.Bind().For(v => v.HintVisible).To(vm => vm.Hint.Enabled);

            set.Bind(_turnYourHeadAnimator).To(vm => vm.TurnYourHeadAnimator);
            
            set.Bind(_leftEarImage).For("Visible").To(vm => vm.LeftEar.ShouldDetect);
            // Ear image data arrives as bytes and DrawableFromBytesValueConverter turns it into a
            // drawable.
            set.Bind(_leftEarImage).For("Image").To(vm => vm.LeftEar.ImageData).WithConversion<Cross.Converters.DrawableFromBytesValueConverter>();
            
            set.Bind(_rightEarImage).For("Visible").To(vm => vm.RightEar.ShouldDetect);
            set.Bind(_rightEarImage).For("Image").To(vm => vm.RightEar.ImageData).WithConversion<Cross.Converters.DrawableFromBytesValueConverter>();

            // FaceTrackingProgress is signed; HeadTurningProgress uses the sign to choose which
            // side fills.
            set.Bind().For(v => v.HeadTurningProgress).To(vm => vm.FaceTrackingProgress);
            set.Bind().For(v => v.CaptureState).To(vm => vm.CaptureState);
        }
        
        /// <summary>
        /// Every view is referenced by id, so CreateControls must have run first; the two ear steps
        /// skip themselves when their ear is not detected.
        /// </summary>
        protected override void SetupConstraints(ConstraintSet constraintSet)
        {
            base.SetupConstraints(constraintSet);

            ConstrainPreview(constraintSet);
            _turnYourHeadAnimator.ConstrainViews(constraintSet, _cameraPreviewView, 0.75f, 0.2f);
            ConstrainViewFinder(constraintSet);
            ConstrainCenterDot(constraintSet);
            ConstrainFaceTurningProgressLeft(constraintSet);
            ConstrainFaceTurningProgressRight(constraintSet);
            ConstrainHint(constraintSet);
            ConstrainMuteButton(constraintSet);
        }

        /// <summary>
        /// Replaces the base layout without calling it. The description sits 20 above the parent
        /// bottom, centered horizontally, at 95% of the parent width and 20% of its height. It is
        /// lifted one Z unit above the preview so it draws over the camera image.
        /// </summary>
        protected override void SetupDescriptionConstraints(ConstraintSet constraintSet)
        {
            constraintSet.Connect(_descriptionLabel.Id, ConstraintSet.Bottom, ConstraintSet.ParentId, ConstraintSet.Bottom, Context.GetPxValue(20));
            constraintSet.Connect(_descriptionLabel.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            constraintSet.Connect(_descriptionLabel.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);
            constraintSet.ConstrainPercentWidth(_descriptionLabel.Id, 0.95f);
            constraintSet.ConstrainPercentHeight(_descriptionLabel.Id, 0.2f);
            constraintSet.SetTranslationZ(_descriptionLabel.Id, _cameraPreviewView.TranslationZ + 1);
        }

        /// <summary>
        /// Fills the parent below the navigation bar; it is virtual, so a subclass can place the
        /// preview differently.
        /// </summary>
        protected virtual void ConstrainPreview(ConstraintSet constraintSet)
        {
            constraintSet.Connect(_cameraPreviewView.Id, ConstraintSet.Top, _navigationBar.Id, ConstraintSet.Bottom);
            constraintSet.Connect(_cameraPreviewView.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            constraintSet.Connect(_cameraPreviewView.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);
            constraintSet.Connect(_cameraPreviewView.Id, ConstraintSet.Bottom, ConstraintSet.ParentId, ConstraintSet.Bottom);
        }

        /// <summary>
        /// Makes the viewfinder cover exactly the preview area.
        /// </summary>
        private void ConstrainViewFinder(ConstraintSet constraintSet)
        {
            constraintSet.Connect(_viewFinder.Id, ConstraintSet.Top, _cameraPreviewView.Id, ConstraintSet.Top);
            constraintSet.Connect(_viewFinder.Id, ConstraintSet.Start, _cameraPreviewView.Id, ConstraintSet.Start);
            constraintSet.Connect(_viewFinder.Id, ConstraintSet.End, _cameraPreviewView.Id, ConstraintSet.End);
            constraintSet.Connect(_viewFinder.Id, ConstraintSet.Bottom, _cameraPreviewView.Id, ConstraintSet.Bottom);
        }

        /// <summary>
        /// Centered horizontally, 30 above the description's top. A height of 1.5% of the parent
        /// with ratio 1 keeps it square, so its circle background stays round.
        /// </summary>
        private void ConstrainCenterDot(ConstraintSet constraintSet)
        {
            constraintSet.Connect(_centerDot.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start);
            constraintSet.Connect(_centerDot.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End);
            constraintSet.Connect(_centerDot.Id, ConstraintSet.Bottom, _descriptionLabel.Id, ConstraintSet.Top, Context.GetPxValue(30));
            
            constraintSet.ConstrainPercentHeight(_centerDot.Id, 0.015f);
            constraintSet.SetDimensionRatio(_centerDot.Id, "1");
        }

        /// <summary>
        /// Between the parent start and the dot sit the ear image and the progress circles, both
        /// vertically centered on the dot. The ear image is 10 from the start, 15% of the width and
        /// square; the circles are 5% of the height. Linking the two views to each other in both
        /// directions forms a horizontal chain.
        /// </summary>
        private void ConstrainFaceTurningProgressLeft(ConstraintSet constraintSet)
        {
            if (!ViewModel.LeftEar.ShouldDetect) return;
            
            constraintSet.Connect(_leftHeadTurningProgress.Id, ConstraintSet.Bottom, _centerDot.Id, ConstraintSet.Bottom);
            constraintSet.Connect(_leftHeadTurningProgress.Id, ConstraintSet.Top, _centerDot.Id, ConstraintSet.Top);
            constraintSet.Connect(_leftHeadTurningProgress.Id, ConstraintSet.Start, _leftEarImage.Id, ConstraintSet.End);
            constraintSet.Connect(_leftHeadTurningProgress.Id, ConstraintSet.End, _centerDot.Id, ConstraintSet.Start);
            constraintSet.ConstrainPercentHeight(_leftHeadTurningProgress.Id, 0.05f);

            constraintSet.Connect(_leftEarImage.Id, ConstraintSet.Bottom, _leftHeadTurningProgress.Id, ConstraintSet.Bottom);
            constraintSet.Connect(_leftEarImage.Id, ConstraintSet.Top, _leftHeadTurningProgress.Id, ConstraintSet.Top);
            constraintSet.Connect(_leftEarImage.Id, ConstraintSet.Start, ConstraintSet.ParentId, ConstraintSet.Start, Context.GetPxValue(10));
            constraintSet.Connect(_leftEarImage.Id, ConstraintSet.End, _leftHeadTurningProgress.Id, ConstraintSet.Start);
            constraintSet.SetDimensionRatio(_leftEarImage.Id, "1");
            constraintSet.ConstrainPercentWidth(_leftEarImage.Id, 0.15f);
        }

        /// <summary>
        /// Mirror of the left layout: the dot, then the progress circles, then the ear image 10
        /// from the parent end.
        /// </summary>
        private void ConstrainFaceTurningProgressRight(ConstraintSet constraintSet)
        {
            if (!ViewModel.RightEar.ShouldDetect) return;
            
            constraintSet.Connect(_rightHeadTurningProgress.Id, ConstraintSet.Bottom, _centerDot.Id, ConstraintSet.Bottom);
            constraintSet.Connect(_rightHeadTurningProgress.Id, ConstraintSet.Top, _centerDot.Id, ConstraintSet.Top);
            constraintSet.Connect(_rightHeadTurningProgress.Id, ConstraintSet.Start, _centerDot.Id, ConstraintSet.End);
            constraintSet.Connect(_rightHeadTurningProgress.Id, ConstraintSet.End, _rightEarImage.Id, ConstraintSet.Start);
            constraintSet.ConstrainPercentHeight(_rightHeadTurningProgress.Id, 0.05f);

            constraintSet.Connect(_rightEarImage.Id, ConstraintSet.Bottom, _rightHeadTurningProgress.Id, ConstraintSet.Bottom);
            constraintSet.Connect(_rightEarImage.Id, ConstraintSet.Top, _rightHeadTurningProgress.Id, ConstraintSet.Top);
            constraintSet.Connect(_rightEarImage.Id, ConstraintSet.Start, _rightHeadTurningProgress.Id, ConstraintSet.End);
            constraintSet.Connect(_rightEarImage.Id, ConstraintSet.End, ConstraintSet.ParentId, ConstraintSet.End, Context.GetPxValue(10));
            constraintSet.SetDimensionRatio(_rightEarImage.Id, "1");
            constraintSet.ConstrainPercentWidth(_rightEarImage.Id, 0.15f);
        }

        /// <summary>
        /// 30 above the center dot, centered horizontally on the preview.
        /// </summary>
        private void ConstrainHint(ConstraintSet constraintSet)
        {
            constraintSet.Connect(_hintLabel.Id, ConstraintSet.Bottom, _centerDot.Id, ConstraintSet.Top, Context.GetPxValue(30f));
            constraintSet.Connect(_hintLabel.Id, ConstraintSet.Start, _cameraPreviewView.Id, ConstraintSet.Start);
            constraintSet.Connect(_hintLabel.Id, ConstraintSet.End, _cameraPreviewView.Id, ConstraintSet.End);
        }

        /// <summary>
        /// Pins the button to the preview's top-end corner with a margin of 20 on both edges.
        /// </summary>
        private void ConstrainMuteButton(ConstraintSet constraintSet)
        {
            var margin = Context.GetPxValue(20);
            constraintSet.Connect(_muteButton.Id, ConstraintSet.Top, _cameraPreviewView.Id, ConstraintSet.Top, margin);
            constraintSet.Connect(_muteButton.Id, ConstraintSet.End, _cameraPreviewView.Id, ConstraintSet.End, margin);
        }
    }
}
