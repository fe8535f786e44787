/*
 * Decides whether a touch sequence on a view was a click. It remembers where and when the finger
 * went down and compares that with the release. Callers pass every touch event to IsClick. It
 * returns true only on the Up event of a press that stayed within the system touch slop and, if
 * the timeout option is on, did not last longer than the tap timeout.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Views;

namespace Gandalf.Droid.Utils
{
    public class GNTouchHelper
    {
        /// <summary>
        /// These fields carry the Down event's time and screen position to the next Up. An Up with
        /// no earlier Down compares against the default values of zero and DateTime.MinValue.
        /// </summary>
        DateTime pressStartTime;
        DateTime pressEndTime;
        float _initialTouchDownPositionY;
        float _initialTouchDownPositionX;

        Context _context;
        bool _useTapTimeOut;

        public GNTouchHelper(Context context, bool useTapTimeOut)
        {
            _context = context;
            _useTapTimeOut = useTapTimeOut;
        }

        public bool IsClick(Android.Views.View.TouchEventArgs eventArgs)
        {
            MotionEvent motionEvent = eventArgs.Event;
            MotionEventActions action = motionEvent.ActionMasked;

            switch (action)
            {
                case MotionEventActions.Down:
                    {
                        pressStartTime = DateTime.UtcNow;
                        // Raw screen coordinates are used, so a view that moves under the finger
                        // does not change the distance measured.
                        _initialTouchDownPositionX = motionEvent.RawX;
                        _initialTouchDownPositionY = motionEvent.RawY;
                        break;
                    }
                case MotionEventActions.Up:
                    {
                        pressEndTime = DateTime.UtcNow;

                        //we don't want to treat a "press and hold + drag" as a click
                        if (Math.Abs(_initialTouchDownPositionX - motionEvent.RawX) <= ViewConfiguration.Get(_context).ScaledTouchSlop
                        && Math.Abs(_initialTouchDownPositionY - motionEvent.RawY) <= ViewConfiguration.Get(_context).ScaledTouchSlop)
                        {
                            if (_useTapTimeOut)
                            {
                                // If TapTimeout were 100 ms, a 150 ms press would be rejected here
                                // even though the finger never moved beyond the slop.
                                if ((pressEndTime - pressStartTime).TotalMilliseconds > ViewConfiguration.TapTimeout)
                                {
                                    return false;
                                }
                            }

                            return true;
                        }

                        break;
                    }
            }

            // Down, Move, Cancel and every other action return false, as does an Up that moved
            // beyond the slop.
            return false;
        }
    }
}
