/*
 * Shows the sound enhancer page: a gain control host, a slider container, and speech focus, wind
 * and noise animation controls layered in an animation layout. Everything is built and bound the
 * first time the view is requested and reused after that. A counter tracks overlapping
 * interactions across the three animation controls. The first interaction fades the gain control
 * out and notifies a hosting FineTuneActivity, and the last one to end fades it back in. The gain
 * control's slider begin, changing and end events are raised again through this fragment's public
 * handlers.
 */
using System;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Threading.Channels;
using Android;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.CoordinatorLayout.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.Widget;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using AndroidX.RecyclerView.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using Com.Google.Android.Material.Badge;
using Com.Google.Android.Material.Chip;
using Com.Google.Android.Material.FloatingActionButton;
using Com.Google.Android.Material.Slider;
using Com.Google.Android.Material.TextField;
using Com.Google.Android.Material.TextView;
using Gandalf.Core;
using Gandalf.Droid.Areas.EnvironmentClassification.Types;
using Gandalf.Droid.Areas.Home;
using Gandalf.Droid.Areas.Home.History;
using Gandalf.Droid.Areas.Onboarding;
using Gandalf.Droid.Areas.Onboarding.ConnectHearingAid;
using Gandalf.Droid.Areas.Onboarding.DiscoverHearingAids;
using Gandalf.Droid.Areas.Onboarding.SetupHearingAid;
using Gandalf.Droid.Areas.Sidebar;
using Gandalf.Droid.Areas.Sidebar.Pages;
using Gandalf.Droid.Compatibility;
using Gandalf.Droid.Extensions;
using Gandalf.Droid.Shared;
using Gandalf.Droid.Shared.Adapters;
using Gandalf.Droid.Shared.Base;
using Gandalf.Droid.Shared.Binding;
using Gandalf.Droid.Shared.Behaviors;
using Gandalf.Droid.Shared.Fragments;
using Gandalf.Droid.Shared.Graphics;
using Gandalf.Droid.Shared.Helpers;
using Gandalf.Droid.Shared.ViewControls;
using Gandalf.Droid.Shared.ViewControls.Base;
using Gandalf.Droid.Shared.ViewControls.GainControl;
using Gandalf.Droid.Shared.ViewControls.SoundEnhancer;
using Gandalf.Droid.Shared.ViewControls.TSG;
using Gandalf.ViewModels;
using Gandalf.ViewModels.Base;
using Gandalf.ViewModels.EnvironmentClassification;
using Gandalf.ViewModels.EnvironmentClassification.Types;
using Gandalf.ViewModels.HearingAid;
using Gandalf.ViewModels.HearingAid.Settings.Adaptivity;
using Gandalf.ViewModels.HearingAid.Settings.EnvironmentClassifier;
using Gandalf.ViewModels.HearingAid.Settings.FittingRange;
using Gandalf.ViewModels.HearingAid.Settings.Geofencing;
using Gandalf.ViewModels.HearingAid.Settings.PSAP;
using Gandalf.ViewModels.Home;
using Gandalf.ViewModels.Home.EnvironmentClassification;
using Gandalf.ViewModels.Home.History;
using MvvmCross.Base;
using MvvmCross.Binding;
using MvvmCross.Binding.Attributes;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Binding.Resources;
using MvvmCross.Converters;
using MvvmCross.DroidX.RecyclerView;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.Binders;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Plugin.Visibility;
using MvvmCross.ViewModels;
using CyveZo.App.BLE;
using CyveZo.App.Common.Extensions;
using CyveZo.App.Cloud.Base;
using CyveZo.App.Diagnostics.Firebase.Droid;
using CyveZo.App.Model;
using CyveZo.App.Model.Base;
using CyveZo.App.Model.Persistence.Model;
using CyveZo.App.Persistence;
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.EventArguments;
using CyveZo.App.Tracking.EventArguments.Model.BaseData.AvailableChoices.AdaptiveDataLogging;
using CyveZo.App.Tracking.EventArguments.Model.BaseData.AvailableChoices.ControlledFitting;
using CyveZo.App.Tracking.EventArguments.Model.BaseData.AvailableChoices.EnvironmentClassification;
using CyveZo.App.Tracking.EventArguments.Model.Device;
using CyveZo.App.Tracking.EventArguments.Model.Environment;
using CyveZo.App.Tracking.EventArguments.Model.Location;
using CyveZo.App.Tracking.EventArguments.Model.Program;
using CyveZo.App.Tracking.EventArguments.Model.RemoteFittingGroups;
using CyveZo.App.Tracking.EventArguments.Model.SoundEnhancer;
using CyveZo.App.Tracking.EventArguments.Model.SpeechRecognition;
using CyveZo.App.Tracking.EventArguments.Model.SpeechRecognition.DeviceScope;
using CyveZo.App.Tracking.EventArguments.Model.TargetSoundGenerator;
using CyveZo.App.Tracking.EventArguments.Model.TargetSoundGenerator.AmplitudeModulation;
using CyveZo.App.Tracking.EventArguments.Model.TargetSoundGenerator.Generator;
using CyveZo.App.Tracking.EventArguments.Model.TargetSoundGenerator.NoiseFeature;
using CyveZo.App.Tracking.EventArguments.Model.TargetSoundGenerator.NoiseSample;
using CyveZo.App.Tracking.EventArguments.Model.Tutorials;
using CyveZo.App.Tracking.EventArguments.Model.Warnings;
using CyveZo.App.Tracking.EventArguments.Model.Warnings.Wearer;
using CyveZo.App.Tracking.EventArguments.Navigation;

namespace Gandalf.Droid.Areas.Finetune
{
    public class SoundEnhancerFragment : SEFragment
    {
        private GainControl gainControl;
        private FrameLayout animationLayout;
        private SESliderContainer sliderContainer;
        private View createdView;
        private SESpeechFocusAnimationControl speechFocus;
        private SEWindAnimationControl wind;
        private SENoiseAnimationControl pnr;
        private GainControlHost ghc;
        /// <summary>
        /// Number of animation-control interactions currently running. InteractionStarted
        /// increments it and InteractionEnded decrements it.
        /// </summary>
        private int counter = 0;

        /// <summary>
        /// Raised when the gain control reports the matching slider event, so subscribers attach to
        /// the fragment and not to the gain control.
        /// </summary>
        public EventHandler SliderChangeBegin;
        public EventHandler SliderChanging;
        public EventHandler SliderChangeEnd;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {

            // The view is inflated, bound and wired only on the first call. Later calls return the
            // same view, so bindings and event handlers are never added twice.
            if (createdView == null)
            {
                // Inflated without a parent, so the root element's layout attributes are not
                // resolved against a container.
                createdView = inflater.Inflate(Resource.Layout.FineTuneSoundEnhancerControl, null, false);
                ghc = createdView.FindViewById<GainControlHost>(Resource.Id.gain_control);
                sliderContainer = createdView.FindViewById<SESliderContainer>(Resource.Id.slider_container);
                animationLayout = createdView.FindViewById<FrameLayout>(Resource.Id.animation_layout);
                // gainControl has to be set before the hook call below, which does nothing while
                // it is null. Setting it first means a position set before the view existed is
                // applied now.
                gainControl = ghc.GainControl;
                SegementControlBottomPositionChanged();

                speechFocus = new SESpeechFocusAnimationControl(createdView.Context, null);
                wind = new SEWindAnimationControl(createdView.Context, null);
                pnr = new SENoiseAnimationControl(createdView.Context, null);

                sliderContainer.AttachAnimationControl(pnr);
                sliderContainer.AttachAnimationControl(speechFocus);
                sliderContainer.AttachAnimationControl(wind);


                // Every binding resolves against the fragment's DataContext, typed here as
                // FineTuningViewModel. The gain host gets GainViewModel, the slider container gets
                // SoundEnhancer, and each animation control gets its own sub view model of
                // SoundEnhancer.
                var set = this.CreateBindingSet<SoundEnhancerFragment, FineTuningViewModel>();
                set.Bind(ghc).For(v => v.DataContext).To(m => m.GainViewModel);
                set.Bind(sliderContainer).For(v => v.DataContext).To(m => m.SoundEnhancer);
                set.Bind(speechFocus).For(v => v.DataContext).To(m => m.SoundEnhancer.SpeechFocus);
                set.Bind(wind).For(v => v.DataContext).To(m => m.SoundEnhancer.WindNoise);
                set.Bind(pnr).For(v => v.DataContext).To(m => m.SoundEnhancer.PNR);
                set.Apply();

                // All three controls share the same start and end handlers, so their interactions
                // are counted together.
                speechFocus.InteractionStarted += InteractionStarted;
                speechFocus.InteractionEnded += InteractionEnded;
                wind.InteractionStarted += InteractionStarted;
                wind.InteractionEnded += InteractionEnded;
                pnr.InteractionStarted += InteractionStarted;
                pnr.InteractionEnded += InteractionEnded;


                // Each AddView at index 0 inserts the view beneath the layout's existing children.
                // After the three calls the order is speechFocus, wind, pnr, so pnr is drawn last,
                // on top of the other two, and all three sit under any views already in the
                // layout.
                animationLayout.AddView(pnr, 0, new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
                animationLayout.AddView(wind, 0, new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
                animationLayout.AddView(speechFocus, 0, new FrameLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
                gainControl.SliderChanging += HandlerSliderChanging;
                gainControl.SliderChangeBegin += HandlerSliderChangeBegin;
                gainControl.SliderChangeEnd += HandlerSliderChangeEnd;
                
            }

            return createdView;
        }

        internal override void SegementControlBottomPositionChanged()
        {
            if (gainControl != null)
            {
                // Passes the segmented control position to the gain control as PixelsForLevelText.
                // It is skipped until the view has been built.
                gainControl.PixelsForLevelText = SegmentedControlBottomPosition;
            }
        }

        private void InteractionStarted(object sender, EventArgs e)
        {
            // this is debounce but with semaphore
            counter++;
            // Trace of the count: the first start goes from 0 to 1, fades the gain control to
            // transparent over 400 ms and reports the starting control's type name. A second,
            // overlapping start goes from 1 to 2; it does not fade again but calls
            // ForceHideIfNotActive on all three animation controls.
            if (counter == 1)
            {
                // The activity call is skipped when the host is not a FineTuneActivity, and it
                // passes null when sender is null.
                gainControl.Animate().Alpha(0f).SetDuration(400).Start();
                (Activity as FineTuneActivity)?.InteractionStarted(sender?.GetType().Name);
            }
            else
            {
                pnr.ForceHideIfNotActive();
                wind.ForceHideIfNotActive();
                speechFocus.ForceHideIfNotActive();
            }
        }

        private void InteractionEnded(object sender, EventArgs e)
        {
            counter--;
            // Only the end that brings the count back to 0 restores the gain control to full
            // opacity over 300 ms and notifies the activity. With two overlapping interactions,
            // the first end goes from 2 to 1 and changes nothing.
            if(counter == 0)
            {
                if (gainControl != null)
                    gainControl.Animate().Alpha(1f).SetDuration(300).Start();
                (Activity as FineTuneActivity)?.InteractionEnded();
            }
        }


        private void HandlerSliderChangeBegin(object sender, EventArgs args)
        {
            // The ?. means nothing happens when there are no subscribers. The fragment, not the
            // gain control, is passed to Raise.
            SliderChangeBegin?.Raise(this);
        }

        private void HandlerSliderChanging(object sender, EventArgs args)
        {
            SliderChanging?.Raise(this);
        }

        private void HandlerSliderChangeEnd(object sender, EventArgs args)
        {
            SliderChangeEnd?.Raise(this);
        }
    }
}
