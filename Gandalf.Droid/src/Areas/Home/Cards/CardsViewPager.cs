using Android.Content;
using Android.Util;
using Android.Views;
using AndroidX.Core.View;
using AndroidX.ViewPager.Widget;
using Gandalf.Droid.Shared.GNBindableLayouts.ViewPager;
using System;
using System.Windows.Input;

namespace Gandalf.Droid.Areas.Home.Cards
{
	/// <summary>
	/// Pager of sound-program cards that forwards taps to the selected card while still letting
	/// horizontal drags page between cards.
	/// </summary>
	public class CardsViewPager : BindableViewPager
	{
		private bool _needsRedraw;
		private bool _isDragging;
		private CardsTransformer _transformer;
		private CardsViewPagerScroller _viewPagerScroller;

		public CardsViewPager(Context context) : this(context, null)
		{
		}

		public CardsViewPager(Context context, IAttributeSet attrs) : this(context, attrs,
		new CardsAdapter(context, new MvvmCross.Platforms.Android.Binding.BindingContext.MvxAndroidBindingContext(
                 context, new MvvmCross.Platforms.Android.Views.MvxSimpleLayoutInflaterHolder(new MvvmCross.Platforms.Android.Binding.Views.MvxLayoutInflater(context)))))
		{
		}

		int touchindex = -1;

		public CardsViewPager(Context context, IAttributeSet attrs, CardsAdapter adapter) : base(context, attrs, adapter)
		{
			Init();
		}

		public ICommand StartDragging { get; set; }
		public ICommand UserSelectedCard { get; set; }

		public int TmpSlectedIndex { get; private set; }

		public int SelectedCard
		{
			get => CurrentItem;
			set
			{
				TmpSlectedIndex = value;
				ScrollToCard(value);
			}
		}

		private void Init()
		{
			PageMargin = Resources.GetInteger(Resource.Integer.card_padding);
			_transformer = new CardsTransformer(Context);

			PageScrollStateChanged += OnPageScrollStateChanged;
			PageScrolled += OnPageScrolled;
			PageSelected += OnPageSelected;

			// ViewPager keeps its Scroller in a private field, so the field is swapped through
			// JNI; if either Register attribute is missing, the stock scroller stays and
			// _viewPagerScroller remains null.
			Android.Runtime.RegisterAttribute registerAttribute =
				Attribute.GetCustomAttribute(typeof(ViewPager), typeof(Android.Runtime.RegisterAttribute))
				as Android.Runtime.RegisterAttribute;
			if (registerAttribute != null)
			{
				IntPtr classRef = Android.Runtime.JNIEnv.FindClass(registerAttribute.Name);
				Android.Runtime.RegisterAttribute scrollerAttribute =
					Attribute.GetCustomAttribute(typeof(Android.Widget.Scroller), typeof(Android.Runtime.RegisterAttribute))
					as Android.Runtime.RegisterAttribute;

				if (scrollerAttribute != null)
				{
					IntPtr fieldPtr =
						Android.Runtime.JNIEnv.GetFieldID(classRef, "mScroller", $"L{scrollerAttribute.Name};");

					var scroller = new CardsViewPagerScroller(Context);
					Android.Runtime.JNIEnv.SetField(Handle, fieldPtr, scroller.Handle);
					_viewPagerScroller = scroller;
				}
			}
		}

		private void ScrollToCard(int newSelectedCard)
		{
			_needsRedraw = true;
			SetCurrentItem(newSelectedCard, false);
		}

		public void SlowScrollToCurrentItem(int currentItem)
		{
			// Marking the scroll as dragging keeps IsSelectedCard false during the animation, so
			// every card is transformed by its real position.
			_isDragging = true;
			_needsRedraw = true;
			// Only the scroll started by SetCurrentItem below uses the resource duration; the flag
			// is reset right after, so later scrolls use the normal timing again.
			_viewPagerScroller.StandardScroll = false;
			SetCurrentItem(currentItem, true);
			ViewCompat.PostInvalidateOnAnimation(this);
			_viewPagerScroller.StandardScroll = true;
		}


		public override bool OnInterceptTouchEvent(MotionEvent ev)
		{
			// Up and Cancel are never intercepted, so children always receive the end of a
			// gesture.
			if (ev.ActionMasked == MotionEventActions.Cancel || ev.ActionMasked == MotionEventActions.Up)
			{
				return false;
			}

			switch (ev.ActionMasked)
			{
				case MotionEventActions.Down:
					// Down is fed to the base class first so ViewPager records the start point it
					// needs to recognise a later drag.
					base.OnInterceptTouchEvent(ev);
					return true;
				case MotionEventActions.Move:
					_pressEndTime = DateTime.UtcNow;
					// A move with no horizontal travel, or one inside the tap timeout, stays with
					// the children so it can still count as a tap.
					if (Math.Abs(_initialTouchDownPosition - ev.RawX) < Single.Epsilon || (_pressEndTime - _pressStartTime).TotalMilliseconds < ViewConfiguration.TapTimeout)
					{
						base.OnInterceptTouchEvent(ev);
						return false;
					}
					base.OnInterceptTouchEvent(ev);
					return true;
			}

			return false;
		}


		DateTime _pressStartTime;
		DateTime _pressEndTime;

		float _initialTouchDownPosition;

		public override bool OnTouchEvent(MotionEvent e)
		{
			int pointerId = e.GetPointerId(e.ActionIndex);

			switch (e.ActionMasked)
			{
				case MotionEventActions.Down:

					// Only the pointer that started the gesture drives paging and tap forwarding;
					// moves or ups from other pointers fall through to the base handler.
					touchindex = pointerId;

					//  Event can be a single tap. In this case, we do not want to wait until the actual motion is done.
					//  Thus, we want to let the selected view know about the event.
					_pressStartTime = DateTime.UtcNow;
					_initialTouchDownPosition = e.RawX;
					// Down goes to the card at once, so a tap is seen without waiting for the
					// gesture to settle.
					DispatchTouchEventToSelectedCard(e);
					return true;

				case MotionEventActions.Move:
					if (touchindex == pointerId)
					{

						bool handled = base.OnTouchEvent(e);

						_pressEndTime = DateTime.UtcNow;

						// If it seems like a single click was registered, we want to let the selected view know about the
						// event. The reason for this is, that the selected view otherwise would not register as long as
						// the event is propagated up. By explicitly passing it down, we "shortcut" that filtering and thus
						// enable clicks on views that are on top of the card (like the unmute circle for instance).
						if (DidRegisterClick(e))
						{
							return DispatchTouchEventToSelectedCard(e);
						}
						// Once the finger has moved past touch slop, the card gets Cancel instead,
						// so its pressed state or click is dropped while the pager scrolls.
						if (Math.Abs(_initialTouchDownPosition - e.RawX) >= ViewConfiguration.Get(Context).ScaledTouchSlop)
						{
							e.Action = MotionEventActions.Cancel;
						}
						DispatchTouchEventToSelectedCard(e);
						return handled;
					}
					if (e.PointerCount == 1)
					{
						e.Action = MotionEventActions.Up;
					}
					break;
				case MotionEventActions.Up:
					if (touchindex == pointerId)
					{
						bool handled = base.OnTouchEvent(e);

						_pressEndTime = DateTime.UtcNow;

						// If it seems like a single click was registered, we want to let the selected view know about the
						// event. The reason for this is, that the selected view otherwise would not register as long as
						// the event is propagated up. By explicitly passing it down, we "shortcut" that filtering and thus
						// enable clicks on views that are on top of the card (like the unmute circle for instance).
						if (DidRegisterClick(e))
						{
							return DispatchTouchEventToSelectedCard(e);
						}
						if (Math.Abs(_initialTouchDownPosition - e.RawX) >= ViewConfiguration.Get(Context).ScaledTouchSlop)
						{
							e.Action = MotionEventActions.Cancel;
						}
						DispatchTouchEventToSelectedCard(e);
						return handled;
					}
					if (e.PointerCount == 1)
					{
						e.Action = MotionEventActions.Up;
					}
					break;
			}

			return base.OnTouchEvent(e);
		}

		/// <summary>
		/// A click means less than touch slop of horizontal travel and less than the tap timeout
		/// between press and release.
		/// </summary>
		private bool DidRegisterClick(MotionEvent e)
		{
			if (Math.Abs(_initialTouchDownPosition - e.RawX) < ViewConfiguration.Get(Context).ScaledTouchSlop)
			{
				return (_pressEndTime - _pressStartTime).TotalMilliseconds < ViewConfiguration.TapTimeout;
			}
			return false;
		}

		private bool DispatchTouchEventToSelectedCard(MotionEvent e)
		{
			if (Adapter == null || Adapter.SelectedView == null)
			{
				return false;
			}
			return Adapter.SelectedView.DispatchTouchEvent(e);
		}


		protected override void OnPageScrolled(int position, float offset, int offsetPixels)
		{
			base.OnPageScrolled(position, offset, offsetPixels);

			for (int i = 0; i < ChildCount; i++)
			{
				View child = GetChildAt(i);

				if (((LayoutParams)child.LayoutParameters).IsDecor)
				{
					continue;
				}

				// Offset in page widths relative to the scroll position: 0 is centred, -1 is one
				// page to the left.
				float transformPos = (float)(child.Left - ScrollX) / GetClientWidth();

				if (IsSelectedCard(child))
				{
					// The selected card is pinned to 0 when not dragging, so a jump without
					// animation shows it centred at once.
					transformPos = 0;
				}
				else if (Math.Abs(transformPos) < Single.Epsilon && !_isDragging)
				{
					// A card other than the selected one that also sits at offset 0 is moved to
					// -2, far off to the left, so only the selected card looks centred.
					transformPos = -2;
				}
				_transformer.TransformPage(child, transformPos);
			}
		}

		private bool IsSelectedCard(View cardView)
		{
			if (_isDragging)
			{
				return false;
			}

			var selectedCardView = cardView;
			if (selectedCardView == null)
			{
				return false;
			}

			if (selectedCardView != Adapter.SelectedView)
			{
				return false;
			}

			return true;
		}

		private int GetClientWidth()
		{
			return MeasuredWidth - PaddingLeft - PaddingRight;
		}

		private void OnPageSelected(object sender, ViewPager.PageSelectedEventArgs e)
		{
			if (_isDragging)
			{
				ExecuteCommandOnItem(UserSelectedCard, e.Position);
			}
		}

		private void OnPageScrolled(object sender, ViewPager.PageScrolledEventArgs e)
		{
			if (_needsRedraw)
			{
				// Relayout is requested only while a scroll is in progress or after a programmatic
				// jump.
				RequestLayout();
			}
		}

		private void OnPageScrollStateChanged(object sender, ViewPager.PageScrollStateChangedEventArgs e)
		{
			if (e.State == ViewPager.ScrollStateDragging)
			{
				_isDragging = true;
				// StartDragging receives no parameter.
				StartDragging?.Execute(null);
			}
			else if (e.State == ViewPager.ScrollStateIdle && _isDragging)
			{
				_isDragging = false;
			}
			else if (e.State == ViewPager.ScrollStateIdle)
			{
				_isDragging = false;
			}

			// Idle clears the redraw flag, so OnPageScrolled stops requesting relayout.
			_needsRedraw = e.State != ViewPager.ScrollStateIdle;
		}
	}

	/// <summary>
	/// Scroller that can override every scroll duration with the
	/// cardcontainer_position_scroll_duration resource while StandardScroll is false.
	/// </summary>
	public class CardsViewPagerScroller : Android.Widget.Scroller
	{
		private readonly int ScrollDuration;

		public bool StandardScroll { get; set; }

		public CardsViewPagerScroller(Context context) : base(context)
		{
			StandardScroll = true;
			ScrollDuration = context.Resources.GetInteger(Resource.Integer.cardcontainer_position_scroll_duration);
		}

		public override void StartScroll(int startX, int startY, int dx, int dy)
		{
			if (StandardScroll)
			{
				base.StartScroll(startX, startY, dx, dy);
			}
			else
			{
				// The four-argument overload is overridden too, so the custom duration also
				// applies when ViewPager does not pass a duration.
				base.StartScroll(startX, startY, dx, dy, ScrollDuration);
			}
		}

		public override void StartScroll(int startX, int startY, int dx, int dy, int duration)
		{
			if (StandardScroll)
			{
				base.StartScroll(startX, startY, dx, dy, duration);
			}
			else
			{
				base.StartScroll(startX, startY, dx, dy, ScrollDuration);
			}
		}
	}
}
