/*
 * Plays a cue toward one side: a ring image widens and fades in, then shrinks back and fades out,
 * while one arrow slides outward and fades in, then swings back and fades out. Four child views
 * are involved: a square anchor, the ring, and two arrows. CreateViews yields them and
 * ConstrainViews positions them; the caller adds and applies them. OnPrepareControl binds the
 * images and the IsLooping, IsCircleAnimating and IsArrowAnimating properties to the view model.
 * The view model's StartAnimationInteraction drives OnStartAnimationRequested with a side. Each
 * backward leg's end action clears its own animating flag.
 */
using Android.Animation;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Interpolator.View.Animation;
using FFImageLoading.Cross;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared.ViewControls.Base;
using Gandalf.FitPic.ViewModels;
using MvvmCross.Base;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.ViewModels;
using CyveZo.App.Common.Logging;
using CyveZo.App.IoC.MvvmCross;
using CyveZo.App.Model;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using ILogger = CyveZo.App.Common.Logging.ILogger;

namespace Gandalf.Droid.Areas.FitPic.CameraView
{
	[Register("gandalf/droid/areas/fitpic/cameraview/TurnYourHeadAnimator")]
	public class TurnYourHeadAnimator : ConstraintLayoutBase<TurnYourHeadAnimator, TurnYourHeadAnimatorViewModel>, INotifyPropertyChanged
	{
		/// <summary>
		/// Alpha that every view starts from and fades back to: fully transparent.
		/// </summary>
		private const float MinAlpha = 0;
		/// <summary>
		/// Duration in milliseconds set on the forward legs. The backward legs reuse the same
		/// animator and set no duration of their own.
		/// </summary>
		private const int AnimationDuration = 700;
		private static readonly ILogger Logger = LogProvider.LogManager.GetLogger<TurnYourHeadAnimator>();

		private View _anchor;
		private MvxCachedImageView _circle;
		private MvxCachedImageView _rightArrow;
		private MvxCachedImageView _leftArrow;
		/// <summary>
		/// X positions of the arrows, captured the first time an animation starts. A null value
		/// means not yet captured.
		/// </summary>
		private float? _rightArrowStartPosition;
		private float? _leftArrowStartPosition;

		public bool IsLooping
		{
			get { return _isLooping; }
			set { this.SetProperty(ref _isLooping, value); }
		}

		public bool IsCircleAnimating
		{
			get => _isCircleAnimating;
			set => this.SetProperty(ref _isCircleAnimating, value);
		}

		public bool IsArrowAnimating
		{
			get => _isArrowAnimating;
			set => this.SetProperty(ref _isArrowAnimating, value);
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Moves the Requested handler from the old interaction to the new one, so only the current
		/// source can start the animation.
		/// </summary>
		public IMvxInteraction<HearingInstrumentSide> StartAnimationInteraction
		{
			get => _startAnimationInteraction;
			set
			{
				// unsubscribe from source if required
				if (_startAnimationInteraction is not null)
				{
					_startAnimationInteraction.Requested -= OnStartAnimationRequested;
				}

				// cache reference
				_startAnimationInteraction = value;

				// subscribe new source if required
				if (_startAnimationInteraction is not null)
				{
					_startAnimationInteraction.Requested += OnStartAnimationRequested;
				}
			}
		}

		public TurnYourHeadAnimator(Context context)
			: base(context)
		{
			Initialize(context);
		}

		[SuppressMessage(
			"ReSharper",
			"VirtualMemberCallInConstructor",
			Justification = "Android standard approach.")]
		private void Initialize(Context context)
		{
			CreateViews(context);
		}

		[SuppressMessage(
			"ReSharper",
			"VirtualMemberCallInConstructor",
			Justification = "Android standard approach.")]
		internal IEnumerable<View> CreateViews(Context context)
		{
			// Because this is an iterator, each field is assigned only when the caller enumerates
			// up to that element. The fields stay null until the sequence has been walked.
			yield return _anchor = CreateAnchor(context);
			yield return _circle = CreateCircle(context);
			yield return _rightArrow = CreateArrow(context, HearingInstrumentSide.Right);
			yield return _leftArrow = CreateArrow(context, HearingInstrumentSide.Left);
		}

		private bool _isLooping;
		private bool _isCircleAnimating;
		private bool _isArrowAnimating;
		private IMvxInteraction<HearingInstrumentSide> _startAnimationInteraction;

		/// <summary>
		/// Zero size means "match constraints" in ConstraintLayout, so the anchor's real size comes
		/// from ConstrainAnchor.
		/// </summary>
		private static View CreateAnchor(Context context)
		{
			return new View(context)
			{
				Id = GenerateViewId(),

				LayoutParameters = new ViewGroup.LayoutParams(0, 0),
			};
		}

		private MvxCachedImageView CreateCircle(Context context)
		{
			return new MvxCachedImageView(context)
			{
				Id = GenerateViewId(),

				LayoutParameters = new ViewGroup.LayoutParams(0, 0),

				Alpha = MinAlpha,
			};
		}

		private MvxCachedImageView CreateArrow(Context context, HearingInstrumentSide side)
		{
			return new MvxCachedImageView(context)
			{
				Id = GenerateViewId(),

				LayoutParameters = new ViewGroup.LayoutParams(0, 0),

				RotationY = side == HearingInstrumentSide.Right ? 0 : -180,

				Alpha = MinAlpha,
			};
		}

		/// <summary>
		/// Uses the ids of the views from CreateViews, so it must run after they were enumerated.
		/// The caller applies the set. Both arrows sit outside the parent's horizontal bounds, each
		/// 40% of the parent's width and vertically centred on the anchor.
		/// </summary>
		[SuppressMessage(
			"ReSharper",
			"VirtualMemberCallInConstructor",
			Justification = "Android standard approach.")]
		internal void ConstrainViews(ConstraintSet set, View parentView, float percentageWidth, float verticalBias)
		{
			ConstrainAnchor(set, parentView.Id, percentageWidth, verticalBias);
			ConstrainCircle(set);
			ConstrainRightArrow(set, parentView.Id);
			ConstrainLeftArrow(set, parentView.Id);
		}

		private void ConstrainLeftArrow(ConstraintSet set, int parentId)
		{
			set.Connect(_leftArrow.Id, ConstraintSet.Start, parentId, ConstraintSet.End);
			set.Connect(_leftArrow.Id, ConstraintSet.Top, _anchor.Id, ConstraintSet.Top);
			set.Connect(_leftArrow.Id, ConstraintSet.Bottom, _anchor.Id, ConstraintSet.Bottom);
			set.ConstrainPercentWidth(_leftArrow.Id, 0.4f);
		}

		private void ConstrainRightArrow(ConstraintSet set, int parentId)
		{
			set.Connect(_rightArrow.Id, ConstraintSet.End, parentId, ConstraintSet.Start);
			set.Connect(_rightArrow.Id, ConstraintSet.Top, _anchor.Id, ConstraintSet.Top);
			set.Connect(_rightArrow.Id, ConstraintSet.Bottom, _anchor.Id, ConstraintSet.Bottom);
			set.ConstrainPercentWidth(_rightArrow.Id, 0.4f);
		}

		private void ConstrainCircle(ConstraintSet set)
		{
			set.Connect(_circle.Id, ConstraintSet.Start, _anchor.Id, ConstraintSet.Start);
			set.Connect(_circle.Id, ConstraintSet.End, _anchor.Id, ConstraintSet.End);
			set.Connect(_circle.Id, ConstraintSet.Top, _anchor.Id, ConstraintSet.Top);
			set.Connect(_circle.Id, ConstraintSet.Bottom, _anchor.Id, ConstraintSet.Bottom);
		}

		private void ConstrainAnchor(ConstraintSet set, int parentId, float percentageWidth, float verticalBias)
		{
			set.Connect(_anchor.Id, ConstraintSet.Start, parentId, ConstraintSet.Start);
			set.Connect(_anchor.Id, ConstraintSet.End, parentId, ConstraintSet.End);
			set.Connect(_anchor.Id, ConstraintSet.Top, parentId, ConstraintSet.Top);
			set.Connect(_anchor.Id, ConstraintSet.Bottom, parentId, ConstraintSet.Bottom);
			// Ratio "1" makes the anchor square. For example, a percentageWidth of 0.5 on a 1000
			// px parent gives 500 x 500 px, placed vertically by verticalBias.
			set.SetDimensionRatio(_anchor.Id, "1");
			set.ConstrainPercentWidth(_anchor.Id, percentageWidth);
			set.SetVerticalBias(_anchor.Id, verticalBias);
		}

		/// <summary>
		/// Both arrows share the ArrowImage resource; mirroring comes from RotationY.
		/// </summary>
		protected override void OnPrepareControl(MvxFluentBindingDescriptionSet<TurnYourHeadAnimator, TurnYourHeadAnimatorViewModel> set)
		{
			set.Bind(_circle).For(v => v.BindResourceName()).To(vm => vm.RingImage);
			set.Bind(_leftArrow).For(v => v.BindResourceName()).To(vm => vm.ArrowImage);
			set.Bind(_rightArrow).For(v => v.BindResourceName()).To(vm => vm.ArrowImage);
			set.Bind().For(v => v.IsLooping).To(vm => vm.IsLooping);
			set.Bind().For(v => v.IsArrowAnimating).To(vm => vm.IsArrowAnimating);
			set.Bind().For(v => v.IsCircleAnimating).To(vm => vm.IsCircleAnimating);
			set.Bind().For(v => v.StartAnimationInteraction).To(vm => vm.StartAnimationInteraction).OneWay();

			// to prevent premature animation because view could be created before visible on screen
			_circle.ScaleX = ViewModel.CircleScaleFrom;
		}

		/// <summary>
		/// Sets the three flags, captures the arrow start positions on the first run, then starts
		/// the ring and arrow legs together for the requested side.
		/// </summary>
		private void OnStartAnimationRequested(object sender, MvxValueEventArgs<HearingInstrumentSide> eventArgs)
		{
			Logger.Debug("Animation started");
			var side = eventArgs.Value;
			IsLooping = true;
			IsCircleAnimating = true;
			IsArrowAnimating = true;
			PrepareArrows();
			AnimateCircleForward(side);
			AnimateArrowForward(side);
		}

		private void AnimateCircleForward(HearingInstrumentSide side)
		{
			// to change parallax effect based on side
			var degree = side == HearingInstrumentSide.Left ? 0 : 180;
			// Right flips the ring 180 degrees around the Y axis; Left leaves it unflipped.
			_circle.RotationY = degree;

			//next step
			var animation = _circle.Animate();
			animation.Alpha(ViewModel.MaxAlpha);
			animation.ScaleX(ViewModel.CircleScaleTo);
			animation.SetInterpolator(new AccelerateDecelerateInterpolator());
			animation.SetDuration(AnimationDuration);
			// ViewPropertyAnimator starts on its own without Start(). The end action queues the
			// backward leg on the same animator.
			animation.WithEndAction(new Java.Lang.Runnable(() => AnimateCircleBackward(animation)));
		}

		/// <summary>
		/// Returns the ring to MinAlpha and CircleScaleFrom. Its end action clears
		/// IsCircleAnimating. The log line runs when this leg is queued.
		/// </summary>
		private void AnimateCircleBackward(ViewPropertyAnimator animation)
		{
			animation.Alpha(MinAlpha);
			animation.ScaleX(ViewModel.CircleScaleFrom);
			animation.SetInterpolator(new FastOutSlowInInterpolator());
			animation.WithEndAction(new Java.Lang.Runnable(() => IsCircleAnimating = false));
			Logger.Debug("Finished circle animation");
		}

		private void PrepareArrows()
		{
			// Keeps the first captured positions, so later runs reuse them even after translation
			// has moved the arrows.
			if (_rightArrowStartPosition.HasValue)
			{
				return;
			}
			_rightArrowStartPosition = _rightArrow.GetX();
			_leftArrowStartPosition = _leftArrow.GetX();
		}

		private void AnimateArrowForward(HearingInstrumentSide side)
		{
			var arrow = side == HearingInstrumentSide.Right ? _rightArrow : _leftArrow;
			var startPosition = side == HearingInstrumentSide.Right ? _rightArrowStartPosition!.Value : _leftArrowStartPosition!.Value;
			// Example: with a 400 px anchor and ArrowTranslation 0.25, the right arrow targets
			// +100 px and the left arrow -100 px.
			var translation = _anchor.Width *
			                  (side == HearingInstrumentSide.Right ? ViewModel.ArrowTranslation : -ViewModel.ArrowTranslation);
			//prepare
			arrow.SetX(startPosition);
			arrow.Alpha = MinAlpha;
			// next
			var animation = arrow.Animate();
			// TranslationX sets an absolute offset from the layout position, not a delta.
			animation.TranslationX(translation);
			animation.Alpha(ViewModel.MaxAlpha);
			animation.SetDuration(AnimationDuration);
			animation.WithEndAction(new Java.Lang.Runnable(() => AnimateArrowBackward(animation, translation)));
		}

		private void AnimateArrowBackward(ViewPropertyAnimator animation, float translation)
		{
			// Swings to minus half the forward offset, for example +100 px to -50 px, crossing
			// back past the start while fading out.
			animation.TranslationX(translation * -0.5f);
			animation.Alpha(MinAlpha);
			animation.WithEndAction(new Java.Lang.Runnable(() => IsArrowAnimating = false));
			Logger.Debug("Finished arrow animation");
		}
	}
}
