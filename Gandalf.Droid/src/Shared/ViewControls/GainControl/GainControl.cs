/*
 * Builds one equal-width slider per item in a bound collection of slider view models and keeps the
 * background drawable's curve in step with them. Binding sets GainSliderViewModels, which
 * subscribes to collection changes and rebuilds every slider, a fresh Values array and the
 * DataContexts. The three host methods then write slider values into that array and forward begin,
 * changing and end as public events with the slider as sender. OnLayout derives the drawable's
 * padding from the first slider's geometry, so the curve lines up with the slider tracks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Graphics.Drawables;
using MvvmCross.Binding.BindingContext;
using Gandalf.Droid.Shared.ViewControls.Base;
using Gandalf.ViewModels.FineTuning;
using MvvmCross.WeakSubscription;
using CyveZo.App.Common.Extensions;

namespace Gandalf.Droid.Shared.ViewControls.GainControl
{
    /// <summary>
    /// Hosts one slider per view model and mirrors their values into GainBackground, whose array
    /// indexes match slider order.
    /// </summary>
    [Register("GainControl")]
    public class GainControl : LinearLayoutBase<GainControl, GainViewModel>, IGainSliderImplicitHost
    {
        /// <summary>
        /// Kept so that sliders created by a later rebuild get the same text size as the existing
        /// ones.
        /// </summary>
        private float pixelsForLevelText;
        private GainBackground gainBackground;
        /// <summary>
        /// Held so the subscription on the previous collection can be disposed when a new one is
        /// assigned.
        /// </summary>
        private MvxNotifyCollectionChangedEventSubscription collectionChangedSubscription;
        private ObservableCollection<GainSliderViewModel> gainSliderViewModels;
        /// <summary>
        /// Index i here matches view model i and background value i.
        /// </summary>
        private GainSliderCompoundControl[] sliders;

        public EventHandler SliderChangeBegin;
        public EventHandler SliderChanging;
        public EventHandler SliderChangeEnd;

        /// <summary>
        /// Nothing in this class reads or writes this dictionary.
        /// </summary>
        Dictionary<object, bool> adjustmentsInProgress = new Dictionary<object, bool>();

        #region Constructors
        public GainControl(Context context)
            : base(context)
        {
            Initialize();
        }

        public GainControl(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Initialize();
        }

        public GainControl(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            Initialize();
        }
        #endregion

        private void Initialize()
        {
            // Lets the sliders draw outside their own bounds.
            this.SetClipChildren(false);

            // The display density lets the drawable scale its stroke widths in dp.
            gainBackground = new GainBackground(this.Resources.DisplayMetrics.Density);
            this.Background = gainBackground;
        }

        protected override void OnPrepareControl(MvxFluentBindingDescriptionSet<GainControl, GainViewModel> set)
        {
            set.Bind(this).For(t => t.GainSliderViewModels).To(m => m.BassMiddleTrebleSliders);
            set.Bind(gainBackground).For(t => t.Enabled).To(m => m.Enabled);
        }

        public ObservableCollection<GainSliderViewModel> GainSliderViewModels
        {
            get
            {
                return gainSliderViewModels;
            }

            set
            {
                // Reference comparison, so assigning the same collection again does not rebuild
                // anything.
                if (value != gainSliderViewModels)
                {
                    if (collectionChangedSubscription != null)
                    {
                        collectionChangedSubscription.Dispose();
                        collectionChangedSubscription = null;
                    }

                    gainSliderViewModels = value;

                    // Assigning null only drops the subscription; the existing sliders and
                    // background values stay as they are.
                    if (gainSliderViewModels != null)
                    {
                        collectionChangedSubscription = gainSliderViewModels.WeakSubscribe(new EventHandler<NotifyCollectionChangedEventArgs>(GainSliderViewModelChanged));
                        // Called with null args to build the sliders for the new collection right
                        // away.
                        GainSliderViewModelChanged(this, null);
                    }
                }
            }
        }

        /// <summary>
        /// Any change rebuilds every slider and resets all background values to 0 until the sliders
        /// report back.
        /// </summary>
        private void GainSliderViewModelChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Sender and args are ignored, so an add, remove, move or replace all go through the
            // same full rebuild.
            this.RemoveAllViews();

            sliders = new GainSliderCompoundControl[gainSliderViewModels.Count];

            for (int i = 0; i < sliders.Length; i++)
            {
                sliders[i] = new GainSliderCompoundControl(Context);
                sliders[i].TextSizeInPixels = pixelsForLevelText;

                // Zero width with weight 1 splits the row equally; three sliders in 300px get
                // 100px each.
                var param = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.MatchParent);
                param.Weight = 1;
                param.Gravity = GravityFlags.CenterHorizontal;

                this.AddView(sliders[i], param);
            }

            // Allocated before DataContext is set, so values reported during binding have a slot
            // to land in.
            gainBackground.Values = new float[sliders.Length];

            for (int i = 0; i < sliders.Length; i++)
            {
                // Set in collection order, so slider i binds to view model i.
                sliders[i].DataContext = gainSliderViewModels[i];
            }
        }

        public float PixelsForLevelText
        {
            get
            {
                return pixelsForLevelText;
            }

            set
            {
                pixelsForLevelText = value;

                // Only slider children are updated; any other child views are skipped.
                for (int i = 0; i < this.ChildCount; ++i)
                {
                    var child = this.GetChildAt(i) as GainSliderCompoundControl;
                    if (child != null)
                    {
                        child.TextSizeInPixels = pixelsForLevelText;
                    }
                }
            }
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            base.OnLayout(changed, left, top, right, bottom);

            var bgDrawable = this.Background as GainBackground;
            if (bgDrawable != null)
            {
                // With no children the padding keeps its last values.
                if (this.ChildCount > 0)
                {
                    var child = this.GetChildAt(0) as GainSliderCompoundControl;
                    // The centre x of the first slider; for a child at Left 0 and Width 100 this
                    // is 50. The drawable uses it as the inset on both sides, so it assumes the
                    // sliders are laid out symmetrically.
                    bgDrawable.Padding = child.Left + child.Width / 2;
                    // Expects slider child index 1 to be the track; the 30dp offset, half of 60dp,
                    // is added on both ends.
                    bgDrawable.PaddingTop = child.GetChildAt(1).Top + (60 * this.Resources.DisplayMetrics.Density / 2); ;
                    bgDrawable.PaddingBottom = Height - child.GetChildAt(1).Bottom + (60 * this.Resources.DisplayMetrics.Density / 2);
                }
            }
        }

        /// <summary>
        /// Finds the host's position among the slider children to pick the matching background
        /// value; if the host is not a child, nothing is written and no event is raised.
        /// </summary>
        public void SliderValueChanged(View host, GainSliderControl slider, float value)
        {
            //need to draw background
            var bgDrawable = this.Background as GainBackground;
            if (bgDrawable != null)
            {
                int j = 0;
                for (int i = 0; i < this.ChildCount; ++i)
                {
                    // j counts only earlier GainSliderCompoundControl children, so other child
                    // views do not shift the index.
                    if (host == this.GetChildAt(i))
                    {
                        // The element is written in place, which bypasses the drawable's Values
                        // setter, so the explicit InvalidateSelf is needed for a redraw.
                        bgDrawable.Values[j] = value;
                        bgDrawable.InvalidateSelf();

                        // Raise the SliderChanging event
                        SliderChanging.Raise(slider);
                        return;
                    }
                    else if (this.GetChildAt(i) is GainSliderCompoundControl)
                    {
                        j++;
                    }
                }
            }
        }

        /// <summary>
        /// Begin and end only forward events; the background is changed only by SliderValueChanged.
        /// </summary>
        public void SliderValueChangeBegin(View host, GainSliderControl slider)
        {
            // Raise the SliderChangeBegin event
            SliderChangeBegin.Raise(slider);
        }

        public void SliderValueChangeEnd(View host, GainSliderControl slider)
        {
            // Raise the SliderChangeEnd event
            SliderChangeEnd.Raise(slider);
        }
    }
}
