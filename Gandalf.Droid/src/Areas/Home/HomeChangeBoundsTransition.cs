/*
 * Adjusts the bounds a `ChangeBounds` transition captured before the base class builds its
 * animator, so some views animate along fewer axes or not at all. A `CardView` whose left edge
 * moved has its start rectangle moved sideways to the end's left and right, so only vertical
 * position and height animate. Views with the id `main_container` or `home_container` have both
 * value maps emptied, which leaves the base class no bounds to compare. A `context_view` keeps its
 * start left edge but takes the end width.
 */
using System;
using System.Linq;
using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Transitions;
using Android.Views;
using AndroidX.CardView.Widget;

namespace Gandalf.Droid.Areas.Home
{
    public class HomeChangeBoundsTransition : ChangeBounds
    {
        /// <summary>
        /// This is the key under which the platform `ChangeBounds` stores each view's bounds `Rect`
        /// in `TransitionValues.Values`.
        /// </summary>
        private const string ChangeBoundsBounds = "android:changeBounds:bounds";

        public HomeChangeBoundsTransition()
        { 
        }

        public HomeChangeBoundsTransition(IntPtr pointer, JniHandleOwnership transfer) : base(pointer, transfer) 
        {
        }

        public override Animator CreateAnimator(ViewGroup sceneRoot, TransitionValues startValues, TransitionValues endValues)
        {       
            // This must run before the base call, because the base animator reads the values
            // edited here.
            CleanupInChangedValues(startValues, endValues);
        
            return base.CreateAnimator(sceneRoot, startValues, endValues);
        }

        private void CleanupInChangedValues(TransitionValues startValues, TransitionValues endValues)
        {
            // Either side can be null when a view only appears in, or only leaves, the scene.
            if (startValues == null || endValues == null)
            {
                return;
            }
        
            if(startValues.View == null || endValues.View == null)
            {
                return;
            }

            if (startValues.View is CardView)
            {
                // The keys are copied to a list because the loop writes back into the same map
                // while iterating.
                var keys = startValues.Values.Keys.Cast<string>().ToList();

                foreach (var key in keys)
                {
                    if (key == ChangeBoundsBounds)
                    {
                        var currentValues = startValues.Values[key] as Rect;
                        var newValues = endValues.Values[key] as Rect;

                        if (currentValues != null && newValues != null && DidCardsPositionChange(currentValues, newValues))
                        {
                            // For example, start (10,0,110,50) and end (40,20,140,80) give a start
                            // of (40,0,140,50), so only top and bottom differ from the end.
                            currentValues.Left = newValues.Left;
                            currentValues.Right = newValues.Right;
                            startValues.Values[key] = currentValues;
                        }
                    }
                }
            }
            else
            {
                var startTag = startValues.View.Id;
                if (startTag == Resource.Id.main_container || startTag == Resource.Id.home_container)
                {
                    // With both maps empty, the base class has no captured bounds for these
                    // containers.
                    startValues.Values.Clear();
                    endValues.Values.Clear();
                }
                else if (startTag == Resource.Id.context_view && endValues.Values.Keys != null && startValues.Values.Keys != null)
                {
                    // These keys come from the end values, but the lookup at the next step still
                    // indexes the start map with the same key.
                    var keys = endValues.Values.Keys.Cast<string>().ToList();

                    foreach (var key in keys)
                    {
                        if (key == ChangeBoundsBounds)
                        {
                            var currentValues = startValues.Values[key] as Rect;
                            var newValues = endValues.Values[key] as Rect;

                            if (currentValues != null && newValues != null && currentValues.Width() != newValues.Width())
                            {
                                // For example, start left 20 and right 120 (width 100) with an end
                                // width of 150 gives a new right of 170, keeping the left edge.
                                currentValues.Right = newValues.Width() + currentValues.Left;
                                startValues.Values[key] = currentValues;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This returns true only when the left edges differ; right, top and bottom are not
        /// compared.
        /// </summary>
        private bool DidCardsPositionChange(Rect startRect, Rect endRect)
        {
            if (startRect.Left != endRect.Left)
            {
                return true;
            }
            return false;
        }
    }

  
}
