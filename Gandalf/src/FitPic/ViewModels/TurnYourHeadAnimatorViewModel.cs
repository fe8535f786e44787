/*
 * Watches head-turn progress while the face is framed and, when the head barely moves for long
 * enough, asks the view to play a turn-your-head hint toward one side. OnHeadMoving feeds each
 * frame's speed into a running average and tracks changes of the stuck state. It resets a start
 * timer whenever the user is moving, the state flips or an animation is already playing. Once the
 * timer passes the begin or loop delay, GetWhichSide picks the side, which is raised through
 * StartAnimationInteraction.
 */
using Gandalf.Utils;
using Gandalf.ViewModels;
using MvvmCross.ViewModels;
using CyveZo.App.Model;
using System;
using System.Diagnostics;

namespace Gandalf.FitPic.ViewModels
{
	public class TurnYourHeadAnimatorViewModel : GNViewModel
	{
		/// <summary>
		/// An average speed below 0.65 progress units per second counts as stuck; progress must
		/// lean past 0.2 before it picks a side.
		/// </summary>
		private const float HeadTurnSpeedThreshold = 0.65f;
		private const float HeadTurnSideThreshold = 0.2f;

		private readonly Stopwatch _stopwatch = Stopwatch.StartNew();
		private readonly MvxInteraction<HearingInstrumentSide> _startAnimationInteraction = new MvxInteraction<HearingInstrumentSide>();
		private readonly RunningAverageSampler _averageSampler = new RunningAverageSampler(5);

		private bool _previousStuckState;
		private bool _isLooping;
		private bool _isCircleAnimating;
		private bool _isArrowAnimating;
		private float _previousHeadTurnProgress;
		private long _startAnimationTimer;
		private HearingInstrumentSide? _currentSide;

		public int AnimationBeginDelay => 1000;
		public int AnimationLoopDelay => 2500;
		public float MaxAlpha => 0.65f;
		public float ArrowTranslation => 0.75f;
		public float CircleScaleFrom => 0.35f;
		public float CircleScaleTo => 0.9f;

		public IMvxInteraction<HearingInstrumentSide> StartAnimationInteraction => _startAnimationInteraction;

		public string ArrowImage => "fit_pic_arrow";
		public string RingImage => "fit_pic_ring";
		public bool IsLooping
		{
			get => _isLooping;
			set => SetProperty(ref _isLooping, value);
		}

		public bool IsCircleAnimating
		{
			get => _isCircleAnimating;
			set => SetProperty(ref _isCircleAnimating, value);
		}

		public bool IsArrowAnimating
		{
			get => _isArrowAnimating;
			set => SetProperty(ref _isArrowAnimating, value);
		}

		public void OnHeadMoving(float headTurnProgress, CaptureState captureState,
			bool isLeftInUse, bool isRightInUse, bool hasLeftImage, bool hasRightImage)
		{
			bool stuck = CheckUserStuck(headTurnProgress, captureState);
			bool stateChanged = stuck != _previousStuckState;
			_previousStuckState = stuck;
			if (stateChanged)
			{
				IsLooping = false;
			}

			// The timer is not reset after a raise, so later stuck frames keep raising until an
			// animating flag, a state flip or movement resets it.
			if (!stuck || stateChanged || IsCircleAnimating || IsArrowAnimating)
			{
				ResetTimer();
				return;
			}

			HandleUserIsStuckInCenter(headTurnProgress, isLeftInUse, isRightInUse, hasLeftImage, hasRightImage);
		}

		private bool CheckUserStuck(float headTurnProgress, CaptureState captureState)
		{
			if (captureState != CaptureState.Framed)
			{
				return false;
			}

			long elapsed = _stopwatch.ElapsedMilliseconds;
			// With no elapsed time the speed cannot be computed, so the previous stuck state is
			// kept.
			if (elapsed <= 0)
			{
				return _previousStuckState;
			}

			// Speed is progress change per second: a move from 0.10 to 0.20 over 100 ms gives 0.1
			// / 100 * 1000 = 1.0, which pulls the average toward moving.
			var speed = Math.Abs((headTurnProgress - _previousHeadTurnProgress) / elapsed * 1000);
			_averageSampler.Sample(speed);
			
			_stopwatch.Restart();
			_previousHeadTurnProgress = headTurnProgress;

			return _averageSampler.Average < HeadTurnSpeedThreshold;
		}

		private void ResetTimer()
		{
			_startAnimationTimer = DateTimeOffset.Now.ToUnixTimeMilliseconds();
		}

		private void HandleUserIsStuckInCenter(float headTurnProgress,
			bool isLeftInUse, bool isRightInUse, bool hasLeftImage, bool hasRightImage)
		{
			// The first hint waits 1000 ms of stuck time; while IsLooping is set, later hints wait
			// 2500 ms.
			var delay = IsLooping ? AnimationLoopDelay : AnimationBeginDelay;
			if (DateTimeOffset.Now.ToUnixTimeMilliseconds() - _startAnimationTimer > delay)
			{
				_currentSide = GetWhichSide(headTurnProgress, isLeftInUse, isRightInUse, hasLeftImage, hasRightImage);
				_startAnimationInteraction.Raise(_currentSide.Value);
			}
		}

		private HearingInstrumentSide GetWhichSide(float headTurnProgress,
			bool isLeftInUse, bool isRightInUse, bool hasLeftImage, bool hasRightImage)
		{
			// if only one side is in use, we now know which is the active hap to indicate
			if (isLeftInUse != isRightInUse)
			{
				return isRightInUse ? HearingInstrumentSide.Right : HearingInstrumentSide.Left;
			}

			// our hands are restricted now, which means only one of left/right is visible
			// animate the opposite, while ensuring we don't loop (which would hide the source ear)
			if (hasLeftImage)
			{
				return HearingInstrumentSide.Right;
			}

			if (hasRightImage)
			{
				return HearingInstrumentSide.Left;
			}

			// if headTurnProgress is leaning left, highlight right as the source
			// if headTurnProgress is leaning right, highlight left as the source
			// otherwise, alternate the source with every call (left, right, left, right...)
			if (Math.Abs(headTurnProgress) > HeadTurnSideThreshold)
			{
				return headTurnProgress > 0 ? HearingInstrumentSide.Right : HearingInstrumentSide.Left;
			}

			// Within the side threshold, for example at progress 0.1, the side raised last is
			// reused, or Right if no side has been raised yet.
			return _currentSide ?? HearingInstrumentSide.Right;
		}
	}
}
