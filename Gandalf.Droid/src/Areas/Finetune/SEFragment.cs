/*
 * Serves as the base of SoundEnhancerFragment and TSGFragment and owns its own MvvmCross binding
 * context, so subclasses can build binding sets against it and receive their view model through
 * DataContext. It also stores a segmented control bottom position. When that value really changes,
 * it calls the overridable SegementControlBottomPositionChanged hook, which the subclasses use to
 * place their controls. Bindings are cleared when the fragment is disposed. A static constructor
 * looks up the child fragment manager field of Fragment by reflection, once for the type.
 */
using System;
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
using FFImageLoading;
using FFImageLoading.Cache;
using FFImageLoading.Config;
using FFImageLoading.Views;
using Gandalf.Areas.Home.Compatibility;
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
using Gandalf.MvxBinding.Bindings;
using Gandalf.Types;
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

namespace Gandalf.Droid.Areas.Finetune
{
    public class SEFragment : Fragment, IMvxBindingContextOwner
    {
        /// <summary>
        /// Handle to the Java field mChildFragmentManager of Fragment, made accessible when the
        /// class loads. It is null if the lookup failed.
        /// </summary>
        static readonly Java.Lang.Reflect.Field StaticChildFragmentManagerField;
        /// <summary>
        /// Last accepted bottom position of the segmented control, starting at 0. The subclasses
        /// read it as a pixel offset.
        /// </summary>
        float _segmentedControlBottomPosition;

        static SEFragment()
        {
            Java.Lang.Reflect.Field staticChildFragmentManagerField = null;
            if (StaticChildFragmentManagerField == null)
            {
                try
                {
                    // FromType resolves the Java class behind the bound Fragment type.
                    // GetDeclaredField finds only fields declared on that class itself, and
                    // setting Accessible allows a private field to be read.
                    staticChildFragmentManagerField = Java.Lang.Class.FromType(typeof(Fragment)).GetDeclaredField("mChildFragmentManager");
                    staticChildFragmentManagerField.Accessible = true;

                }
                catch (Exception)
                {
                }
                // Any exception from the lookup or from making the field accessible is caught. The
                // field is then left null, so loading the class does not fail because of it.
                StaticChildFragmentManagerField = staticChildFragmentManagerField;
            }
        }

        public SEFragment()
        {
            // The binding context has to exist before any subclass calls CreateBindingSet or
            // touches DataContext, because both go through BindingContext.
            this.CreateBindingContext();
        }

        public float SegmentedControlBottomPosition
        {
            get => _segmentedControlBottomPosition;
            set
            {
                // Changes no larger than float.Epsilon are ignored, so assigning the same value
                // again does not re-run the hook. For example, going from 0 to 48.5 stores 48.5
                // and calls the hook once; setting 48.5 again does nothing.
                if (Math.Abs(_segmentedControlBottomPosition - value) > float.Epsilon)
                {
                    _segmentedControlBottomPosition = value;
                    SegementControlBottomPositionChanged();
                }
            }
        }

        /// <summary>
        /// Does nothing here; it is called after the position changes. Subclasses override it to
        /// push the new value into their views. They also call it themselves once their views
        /// exist, so a value set earlier still takes effect.
        /// </summary>
        internal virtual void SegementControlBottomPositionChanged()
        {
            
        }

        /// <summary>
        /// Required by IMvxBindingContextOwner. Binding sets created with this fragment as owner
        /// register their bindings in this context.
        /// </summary>
        public IMvxBindingContext BindingContext { get; set; }

        #region Cleanup bindingcontext
        /// <summary>
        /// Bindings are cleared only on the disposing path; the base fragment disposal runs in both
        /// cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Custom code necessary to clear the bindings of this instance
            if (disposing)
            {
                // clear all the bindings
                BindingContext.ClearAllBindings();
            }

            // Always call the fragment implementation
            base.Dispose(disposing);
        }
        #endregion

        #region DataContext
        [MvxSetToNullAfterBinding]
        public virtual object DataContext
        {
            // Reads and writes go straight to the binding context, so assigning DataContext gives
            // every binding created through this fragment's binding sets the new source.
            get { return BindingContext.DataContext; }
            set { BindingContext.DataContext = value; }
        }
        #endregion

    }
}
