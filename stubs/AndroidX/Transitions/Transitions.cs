// Stand-in for AndroidX Transition and Interpolator (AndroidX.Transitions, AndroidX.Interpolator.View.Animation): transitions keep their settings; scene changes apply at once.
using System;
using System.Collections.Generic;
using Android.Animation;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;

namespace AndroidX.Transitions
{
    [Register("androidx/transition/Transition")]
    public abstract class Transition : Java.Lang.Object
    {
        public long Duration { get; private set; } = -1;
        public long StartDelay { get; private set; } = -1;
        public ITimeInterpolator Interpolator { get; private set; }

        public virtual Transition SetDuration(long duration) { Duration = duration; return this; }
        public virtual Transition SetStartDelay(long startDelay) { StartDelay = startDelay; return this; }
        public virtual Transition SetInterpolator(ITimeInterpolator interpolator) { Interpolator = interpolator; return this; }
    }

    [Register("androidx/transition/TransitionSet")]
    public class TransitionSet : Transition
    {
        readonly List<Transition> transitions = new List<Transition>();
        public IReadOnlyList<Transition> Transitions => transitions;

        public TransitionSet AddTransition(Transition transition)
        {
            transitions.Add(transition);
            return this;
        }
    }

    /// <summary>
    /// Empty in this stub, unlike AndroidX's AutoTransition, which holds a fade out, a change of
    /// bounds and a fade in, played in order.
    /// </summary>
    [Register("androidx/transition/AutoTransition")]
    public class AutoTransition : TransitionSet
    {
    }

    [Register("androidx/transition/ChangeBounds")]
    public class ChangeBounds : Transition
    {
    }

    [Register("androidx/transition/Fade")]
    public class Fade : Transition
    {
    }

    /// <summary>Animates the next change of a scene; here the change shows at once, with no animation.</summary>
    [Register("androidx/transition/TransitionManager")]
    public class TransitionManager : Java.Lang.Object
    {
        public static void BeginDelayedTransition(ViewGroup sceneRoot) => BeginDelayedTransition(sceneRoot, null);

        /// <summary>
        /// Does nothing in this stub, so changes show at once; AndroidX animates the next change
        /// with this transition, or with an AutoTransition when it is null.
        /// </summary>
        public static void BeginDelayedTransition(ViewGroup sceneRoot, Transition transition)
        {
        }
    }
}

namespace AndroidX.Interpolator.View.Animation
{
    /// <summary>Fast out, slow in: the standard cubic ease (0.4, 0, 0.2, 1).</summary>
    [Register("androidx/interpolator/view/animation/FastOutSlowInInterpolator")]
    public class FastOutSlowInInterpolator : Java.Lang.Object, IInterpolator
    {
        public float GetInterpolation(float input) => CubicBezier.Solve(input, 0.4f, 0f, 0.2f, 1f);
    }

    static class CubicBezier
    {
        /// <summary>The y of the curve from (0,0) to (1,1) with control points (x1,y1), (x2,y2), at x = input.</summary>
        public static float Solve(float input, float x1, float y1, float x2, float y2)
        {
            if (input <= 0f) return 0f;
            if (input >= 1f) return 1f;
            double lo = 0, hi = 1, t = input;
            for (var i = 0; i < 30; i++)
            {
                t = (lo + hi) / 2;
                var x = Bezier(t, x1, x2);
                if (x < input) lo = t; else hi = t;
            }
            return (float)Bezier(t, y1, y2);
        }

        static double Bezier(double t, double p1, double p2) =>
            3 * (1 - t) * (1 - t) * t * p1 + 3 * (1 - t) * t * t * p2 + t * t * t;
    }
}
