/*
 * Shows the target sound generator page: labels and controls for natural sounds, noise, amplitude
 * modulation and volume, bound to a TSGViewModel through the fragment's DataContext. The view is
 * built and bound once and then reused. The view model's VisibleControls flags are bound to this
 * fragment's VisibleControls property, whose setter shows or hides each label and control pair. A
 * not-available label has its own visibility binding. The segmented control position from the base
 * class sets the top margin of the noise control.
 */
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Threading.Channels;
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
using CyveZo.App.Types;
using Com.Google.Android.Material.Card;
using Com.Google.Android.Material.Switch;
using Gandalf.Areas.Home.Compatibility;
using Gandalf.Droid.Areas.Finetune;
using Gandalf.Droid.Areas.Home.Sliders;
using Gandalf.Droid.Shared.ViewControls.Base;
using Gandalf.Droid.Shared.ViewControls.GainControl;
using Gandalf.Droid.Shared.ViewControls.SoundEnhancer;
using Gandalf.Droid.Shared.ViewControls.Updates;
using Gandalf.Types;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.FineTuning;
using Gandalf.ViewModels.HearingAid.DAL;

namespace Gandalf.Droid.Areas.Finetune
{
    public class TSGFragment : SEFragment
    {
       
        /// <summary>
        /// Flags of the control groups currently shown. They are reset to seamless, natural and
        /// amplitude at the start of each OnCreateView.
        /// </summary>
        private TSGControlVisible visibleControls;
        private LabelControl pitchLabel;
        private LabelControl notAvailableLabel;
        private LabelControl naturalSoundsLabel;
        private TSGNaturalSounds naturalSounds;
        private TSGNoise noise;
        private LabelControl amplitudeModulationLabel;
        private TSGAmplitudeModulation amplitudeModulation;
        private LabelControl volumesLabel;
        private VolumeSliderPairView volumes;
        /// <summary>
        /// Cached root view. It is non-null after the first OnCreateView, and later calls then skip
        /// inflation and binding.
        /// </summary>
        private View createdView;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // This runs before the cache check, so every call restores these defaults. The setter
            // below changes view visibility only when a later assignment differs from this value.
            visibleControls = TSGControlVisible.seamless | TSGControlVisible.natural | TSGControlVisible.amplitude;
            if (createdView == null)
            {
                // Inflated with container and attachToRoot set to false, so the root's layout
                // attributes are resolved against the container without the view being attached to
                // it.
                createdView = inflater.Inflate(Resource.Layout.FineTuneTargetSoundGeneratorControl, container, false);
                notAvailableLabel = createdView.FindViewById<LabelControl>(Resource.Id.no_noise_generators_label);
                pitchLabel = createdView.FindViewById<LabelControl>(Resource.Id.pitch_label);
                // The pitch label starts Gone here, and nothing in this fragment sets its
                // visibility again, although it still gets a data context below.
                pitchLabel.Visibility = ViewStates.Gone;
                naturalSoundsLabel = createdView.FindViewById<LabelControl>(Resource.Id.natural_sounds_label);
                naturalSounds = createdView.FindViewById<TSGNaturalSounds>(Resource.Id.natural_sounds);
                noise = createdView.FindViewById<TSGNoise>(Resource.Id.noise);

                amplitudeModulationLabel = createdView.FindViewById<LabelControl>(Resource.Id.amplitude_modulation_label);
                amplitudeModulation = createdView.FindViewById<TSGAmplitudeModulation>(Resource.Id.amplitude_modulation);
                volumesLabel = createdView.FindViewById<LabelControl>(Resource.Id.volume_label);
                volumes = createdView.FindViewById<VolumeSliderPairView>(Resource.Id.volume);
                // Called once the noise control exists, so a position set before the view was
                // created becomes its top margin.
                SegementControlBottomPositionChanged();


                // Each label and control gets a sub view model of TSGViewModel as its DataContext.
                // The noise control's two selected-feature labels are bound separately to their
                // own view model properties.
                var set = this.CreateBindingSet<TSGFragment, TSGViewModel>();
                
                set.Bind(naturalSoundsLabel).For(v => v.DataContext).To(m => m.SoundsLabel);
                set.Bind(naturalSounds).For(v => v.DataContext).To(m => m.NaturalSounds);

                set.Bind(amplitudeModulationLabel).For(v => v.DataContext).To(m => m.AmplitudeLabel);
                set.Bind(amplitudeModulation).For(v => v.DataContext).To(m => m.Amplitude);

                set.Bind(pitchLabel).For(v => v.DataContext).To(m => m.NoiseLabel);
                set.Bind(notAvailableLabel).For(v => v.DataContext).To(m => m.NotAvailable);
                // This label's visibility is bound, by the property name Visible, to
                // NotAvailableVisible, separately from the flag-driven groups.
                set.Bind(notAvailableLabel).For("Visible").To(m => m.NotAvailableVisible);
                set.Bind(noise).For(v => v.DataContext).To(m => m.Noise);
                set.Bind(noise.SelectedFeatureLabel).For(v => v.DataContext).To(m => m.SelectedFeatureLabel);
                set.Bind(noise.SelectedFeatureValueLabel).For(v => v.DataContext).To(m => m.SelectedFeatureValueLabel);

                set.Bind(volumesLabel).For(v => v.DataContext).To(m => m.VolumeLabel);
                set.Bind(volumes).For(v => v.DataContext).To(m => m.TsgVolumeSliderPair);

                

                // Bind() with no target binds to the fragment itself, so changes to the view
                // model's VisibleControls reach the setter below.
                set.Bind().For(v => v.VisibleControls).To(m => m.VisibleControls);
                set.Apply();
            }
            return createdView;
        }

        internal override void SegementControlBottomPositionChanged()
        {
            // Returns when noise is null, as it is before the view is built, or when its layout
            // parameters have no margins. Otherwise the margin is changed in place.
            if (noise?.LayoutParameters is not ViewGroup.MarginLayoutParams layoutParameters)
            {
                return;
            }

            // The float position is truncated to whole pixels, so 123.7 becomes a top margin of
            // 123. RequestLayout is needed because changing the parameters object in place does
            // not trigger a new layout on its own.
            layoutParameters.TopMargin = (int)SegmentedControlBottomPosition;
            createdView?.RequestLayout();
        }

        public TSGControlVisible VisibleControls
        {
            get
            {
                return visibleControls; 
            }
            set
            {
                // Visibility is reapplied only on a real change. Each of the amplitude, natural
                // and volume flags switches both its label and its control between Visible and
                // Gone. For example, natural | volume shows natural sounds and volume and hides
                // amplitude modulation.
                if (visibleControls != value)
                {
                    visibleControls = value;
                    // The views from OnCreateView must exist before a different value is assigned,
                    // because the setter uses them directly.
                    amplitudeModulationLabel.Visibility = amplitudeModulation.Visibility = FlagToState(TSGControlVisible.amplitude);
                    naturalSoundsLabel.Visibility = naturalSounds.Visibility = FlagToState(TSGControlVisible.natural);
                    volumesLabel.Visibility = volumes.Visibility = FlagToState(TSGControlVisible.volume);
                }
            }
        }

        private ViewStates FlagToState(TSGControlVisible flag)
        {
            // Tests against the field, which the setter has already updated, so the new flags are
            // used.
            return visibleControls.HasFlag(flag) ? ViewStates.Visible : ViewStates.Gone;
        }
    }
}
