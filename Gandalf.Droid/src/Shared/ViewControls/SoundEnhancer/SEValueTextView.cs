/*
 * Stacks text labels in one frame, each tied to a numeric value, and shows only the label nearest
 * the current value. Labels are kept sorted by value, and setting AdjustingValue picks the nearest
 * one. The selected label fades and grows into place while the others slide left or right by their
 * own width, depending on whether their value is below or above the current one. While animations
 * run, new values are stored but not matched; each animation end clears the flag and matches
 * again, so the shown label catches up to the latest value.
 */
using Android.Animation;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Gandalf.Droid.Shared.ViewControls.SoundEnhancer
{
    public class SEValueTextView : FrameLayout, Android.Animation.Animator.IAnimatorListener
    {
        /// <summary>
        /// The value that labels are compared against. It is set exactly to a label's value when
        /// that label is selected.
        /// </summary>
        private float adjustingValue = 0;
        private bool animating;
        /// <summary>
        /// Sorted ascending by Value, and AddState inserts new states so that order holds.
        /// </summary>
        ObservableCollection<LabelState> states = new ObservableCollection<LabelState>();
        /// <summary>
        /// Start inverted so the first added state sets both bounds.
        /// </summary>
        private float min = float.MaxValue;
        private float max = float.MinValue;
        int selectedIndex = -1;
        DecelerateInterpolator interpolator = new DecelerateInterpolator(2.0f);

        public SEValueTextView(Context context) : base(context)
        {
            Initialize();
        }

        public SEValueTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public SEValueTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize();
        }

        public SEValueTextView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Initialize();
        }

        private void Initialize()
        {
            // Children are not clipped, so labels sliding out by their width can draw beyond the
            // frame's bounds.
            SetClipChildren(false);
            SetClipToPadding(false);
        }

        private void AddState(LabelState state)
        {
            LayoutParams lp = new LayoutParams(LayoutParams.WrapContent, LayoutParams.MatchParent);
            AddView(state.TextView, lp);

            min = Math.Min(state.Value, min);
            max = Math.Max(state.Value, max);

            // Inserts before the first state with a larger value, so equal values go after
            // existing ones. Example: adding 1 to 0, 1, 2 gives 0, 1, 1 (new), 2.
            int i = 0;
            foreach (var s in states)
            {
                if (state.Value < s.Value)
                {
                    states.Insert(i, state);
                    return;
                }
                i++;
            }
            states.Add(state);
        }

        public void AddState(string text, float value)
        {
            AddState(new LabelState(Context, text, value));
        }

        public List<string> GetStateLabels()
        {
            List<string> list = new List<string>();

            foreach (var state in states)
            {
                list.Add(state.Text);
            }

            return list;
        }

        public void ClearStates()
        {
            foreach (var state in states)
            {
                RemoveView(state.TextView);

            }
            states.Clear();
            // Resetting to -1 lets the next layout pass select index 0 again.
            selectedIndex = -1;
        }


        public void SetSelectedIndex(int index, bool animate)
        {
            // A repeated or out-of-range index is ignored. This also stops the -1 that
            // MatchCurrentLabel finds on an empty list from reaching AdjustAnimations.
            if (index != selectedIndex)
            {
                if (index >= 0 && index < states.Count)
                {
                    selectedIndex = index;
                    // Written to the field directly, bypassing the setter, so selecting does not
                    // trigger another nearest-label match.
                    adjustingValue = states[index].Value;
                    AdjustAnimations(animate);
                }
            }
        }

        public int GetSelectedIndex()
        {
            return selectedIndex;
        }

        public float AdjustingValue
        {
            get
            {
                return adjustingValue;
            }
            set
            {
                // Changes of float.Epsilon or less are ignored.
                if (Math.Abs(adjustingValue - value) > float.Epsilon)
                {
                    adjustingValue = value;

                    MatchCurrentLabel();
                }
            }
        }

        private void MatchCurrentLabel()
        {
            if (!animating)
            {

                // Picks the nearest label by absolute distance, and on a tie the earlier,
                // lower-valued label wins because of the strict comparison. Example: labels 0,
                // 0.5, 1 and value 0.7 give distances 0.7, 0.2, 0.3, so index 1 is chosen.
                float dist = float.MaxValue;
                int index = -1;
                int i = 0;

                foreach (var s in states)
                {

                    float d = Math.Abs(s.Value - adjustingValue);
                    if (d < dist)
                    {
                        index = i;
                        dist = d;
                    }

                    i++;
                }


                SetSelectedIndex(index, true);
            }
        }

        private int GetCurrentIndex()
        {
            float dist = float.MaxValue;
            // Same nearest-value search as MatchCurrentLabel but without the animation check;
            // returns -1 when there are no states.
            int index = -1;
            int i = 0;

            foreach (var s in states)
            {
                float d = Math.Abs(s.Value - adjustingValue);
                if (d < dist)
                {
                    index = i;
                    dist = d;
                }

                i++;
            }
            return index;
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            base.OnLayout(changed, left, top, right, bottom);

            // Selects index 0 when nothing has been selected yet. If the list is still empty,
            // AdjustLabelProperties does nothing because of its range check.
            if (selectedIndex == -1)
            {
                selectedIndex = 0;
                AdjustAnimations(false);
            }
        }

        private void AdjustAnimations(bool animate)
        {
            // Both branches start the same 600 ms animations. The flag only decides whether the
            // animating flag is set, and while it is set a further animated request is dropped.
            if (animate)
            {
                if (!animating)
                {
                    animating = true;
                    AdjustLabelProperties();
                }
            }
            else
            {
                AdjustLabelProperties();
            }
        }

        private float GetTargetValue()
        {
            int index = GetCurrentIndex();
            if (index != -1)
            {
                return states[index].Value;
            }
            // With no states the target is 0.
            return 0;
        }

        private void AdjustLabelProperties()
        {
            if (selectedIndex >= 0 && selectedIndex < states.Count)
            {
                var selectedState = states[selectedIndex];

                foreach (var state in states)
                {
                    if (state == selectedState)
                    {
                        // Each label's animator reports to this view, so OnAnimationEnd runs for
                        // every label that animates.
                        state.TextView.Animate().Alpha(1.0f).ScaleX(1.0f).ScaleY(1.0f).TranslationX(0).SetDuration(600).SetInterpolator(interpolator).SetListener(this);
                    }
                    else
                    {
                        // A non-selected label whose value equals adjustingValue matches neither
                        // branch and keeps its current position and alpha.
                        if (state.Value < adjustingValue)
                        {
                            // To the left
                            state.TextView.Animate().TranslationX(-state.TextView.Width).Alpha(0.0f).ScaleX(0.4f).ScaleY(0.4f).SetInterpolator(interpolator).SetDuration(600).SetListener(this);
                        }
                        else if (state.Value > adjustingValue)
                        {
                            // To the right
                            state.TextView.Animate().TranslationX(state.TextView.Width).Alpha(0.0f).ScaleX(0.4f).ScaleY(0.4f).SetInterpolator(interpolator).SetDuration(600).SetListener(this);
                        }
                    }
                }
            }
        }

        public void OnAnimationCancel(Animator animation)
        {
        }

        public void OnAnimationEnd(Animator animation)
        {
            // Runs once per label animation, each time clearing the flag and matching again
            // against the latest adjustingValue.
            animating = false;
            MatchCurrentLabel();
        }

        public void OnAnimationRepeat(Animator animation)
        {
        }

        public void OnAnimationStart(Animator animation)
        {
        }
    }
}
