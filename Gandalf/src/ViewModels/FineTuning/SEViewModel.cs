/*
 * Builds view models for the Pnr.Mode, WindNoiseReduction and Speech.Focus features from an
 * embedded JSON resource chosen by instrument product info. Update then fits them to the current
 * program. A feature is shown only if the program has it and the instruments are not in different
 * programs, unless something is charging. A shown feature is enabled only when connected and not
 * charging, and gets a default from the favorite or the program. Its steps are trimmed to those
 * the program offers. When both instruments support BicrosIOS, instrument queries go to the BiCROS
 * receiver instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Gandalf.Classes;
using Gandalf.Managers;
using MvvmCross;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using CyveZo.App.Model;
using System.Collections.ObjectModel;
using Gandalf.ViewModels.Common;
using static Gandalf.Classes.LoggingHelpers;


namespace Gandalf.ViewModels.FineTuning
{
    public class SEViewModel : MvxViewModel
    {
        private SEFeatureViewModel _pnr;
        private SEFeatureViewModel _windNoise;
        private SEFeatureViewModel _speechFocus;

        private readonly FineTuningViewModel _owner;

        private IHearingSystem HearingSystem
        {
            get { return _owner.hearingModel.CurrentHearingSystem; }
        }

        /// <summary>
        /// When true, IsHIsConnected, IsHIsCharging and GetHearingInstrumentWithBestAvailableState
        /// query the BiCROS receiver.
        /// </summary>
        private bool IsBiCrosFitting
        {
            get { return HearingSystem.IsFeatureSupportedByBothInstruments(SupportedFeatures.BicrosIOS); }
        }

        /// <summary>
        /// Features load during construction, so a missing resource makes the constructor throw.
        /// </summary>
        public SEViewModel(FineTuningViewModel owner)
        {
            _owner = owner;
            CreateSEFeatureModels();
        }

        public SEFeatureViewModel PNR
        {
            get { return _pnr; }
        }

        public SEFeatureViewModel WindNoise
        {
            get { return _windNoise; }
        }

        public SEFeatureViewModel SpeechFocus
        {
            get { return _speechFocus; }
        }

        public SEFeaturesDAO SEFeaturesDAO { get; private set; }

        /// <summary>
        /// The resource is chosen through the IoC singleton hearing model, while later instrument
        /// queries use the owner's hearingModel. A feature absent from the JSON still gets an empty
        /// view model with no FeatureName.
        /// </summary>
        void CreateSEFeatureModels()
        {
            IHearingModel hearingModel = Mvx.IoCProvider.GetSingleton<IHearingModel>();
            SEFeaturesDAO = LoadFeatures(hearingModel);

            this._pnr = CreateFeature(SEFeaturesDAO.Features.FirstOrDefault(e => "Pnr.Mode" == e.FeatureName));
            this._windNoise = CreateFeature(SEFeaturesDAO.Features.FirstOrDefault(e => "WindNoiseReduction" == e.FeatureName));
            this._speechFocus = CreateFeature(SEFeaturesDAO.Features.FirstOrDefault(e => "Speech.Focus" == e.FeatureName));
        }

        /// <summary>
        /// The resource name depends on the product info of the instrument with the best available
        /// state; a name with no matching resource yields a null stream and the exception below.
        /// </summary>
        public static SEFeaturesDAO LoadFeatures(IHearingModel hearingModel)
        {
            string resourceName = Gandalf.Home.SmartAdjust.SEFeaturesResourceHelper.GetSEFeaturesResourceName(hearingModel.CurrentHearingSystem.GetHearingInstrumentWithBestAvailableState().Info.ProductInfo);
            Stream stream;
            
            stream = typeof(SEViewModel).GetTypeInfo().Assembly.GetManifestResourceStream(resourceName);

            if (stream != null)
            {
                return JsonConvert.DeserializeObject<SEFeaturesDAO>(new StreamReader(stream).ReadToEnd());
            }
            else
            {
                throw new Exception(string.Format("Could not load Resources.sefeatures.json from the Assembly"));
            }
        }

        /// <summary>
        /// Assigning Values replaces the constructor's empty collection, which moves the change
        /// handler and computes slider positions for the new steps.
        /// </summary>
        private SEFeatureViewModel CreateFeature(SEFeatureDAO features)
        {
            SEFeatureViewModel viewModel = new SEFeatureViewModel(_owner);
            if (features != null)
            {
                viewModel.FeatureName = features.FeatureName;
                viewModel.Title.Text = new StringsIds(features.FeatureNameKey);

                ObservableCollection<SEFeatureValueViewModel> converted = new ObservableCollection<SEFeatureValueViewModel>();

                foreach (SEFeatureValueDAO feature in features.Values)
                {
                    converted.Add(new SEFeatureValueViewModel()
                    {
                        DisplayValue = new StringsIds(feature.DisplayNameKey),
                        FeatureValues = feature.ValueKeys.ToArray()
                    });
                }

                viewModel.Values = converted;
            }
            return viewModel;
        }

        internal void Update(IProgramManager manager, IChargingManager chargingManager)
        {
            // Fixed order Pnr, speech focus, wind noise; each feature is handled independently.
            Update(manager, chargingManager, [_pnr, _speechFocus, _windNoise]);
        }

        private void Update(IProgramManager programManager, IChargingManager chargingManager, SEFeatureViewModel[] seFeatureViewModels)
        {
            // Read once and shared by every feature in this pass.
            var isHiInTwoDifferentPrograms = programManager.IsHiInTwoDifferentPrograms();
            var isCharging = chargingManager.AnyCharging;
            var selectedProgram = GetHearingInstrumentWithBestAvailableState().SelectedProgram;
            foreach (var featureViewModel in seFeatureViewModels)
            {
                // A hidden feature skips everything below and keeps its previous values and steps.
                if ((isHiInTwoDifferentPrograms && !isCharging) || selectedProgram.GetFeatureDescriptorForFeatureWithName(featureViewModel.FeatureName) == null)
                {
                    featureViewModel.Visible = false ;
                    continue;
                }
                featureViewModel.Visible = true;
                // In a BiCROS fitting both checks concern the receiver only.
                featureViewModel.Enabled = IsHIsConnected() && !IsHIsCharging();
                var selected = selectedProgram.GetCurrentFeatureValueNameForFeatureWithName(featureViewModel.FeatureName);
                string defaultValue = null;
                var favorite = programManager.Favorite;

                // A favorite supplies the default for whichever of the three features this is; a
                // null favorite value falls back to the program default below.
                if (favorite != null)
                {
                    if (featureViewModel == _pnr)
                    {
                        defaultValue = (favorite?.NoiseValue);
                    }
                    else if (featureViewModel == _speechFocus)
                    {
                        defaultValue = (favorite?.SpeechValue);
                    }
                    else if (featureViewModel == _windNoise)
                    {
                        defaultValue = (favorite?.WindValue);
                    }
                }

                if (defaultValue == null)
                {
                    defaultValue = selectedProgram.GetDefaultFeatureValueNameForFeatureWithName(featureViewModel.FeatureName);
                }

                // DefaultValue is set before SelectedValue because updating the default also
                // re-applies the current value. SelectedValue then handles a changed selection.
                // Steps removed for an earlier program are rebuilt from the feature list first.
                var featureDao = SEFeaturesDAO.Features.FirstOrDefault(e => featureViewModel.FeatureName == e.FeatureName);
                if (featureDao != null && featureViewModel.Values.Count != featureDao.Values.Count())
                {
                    featureViewModel.Values = CreateValues(featureDao);
                    // Needed because the Values setter raises no property notification itself.
                    featureViewModel.RaisePropertyChanged(nameof(featureViewModel.Values));
                }

                featureViewModel.DefaultValue = defaultValue;
                featureViewModel.SelectedValue = selected;

                // Iterates a snapshot because steps are removed inside the loop. Each step is
                // matched by its first raw name against the program's value descriptors. Each
                // removal fires CollectionChanged, which respaces the remaining slider positions
                // and re-applies default and selected values. SingleOrDefault throws if two
                // descriptors share a name.
                foreach (var obj in featureViewModel.Values.ToArray())

                {
                    obj.Enabled = selectedProgram.GetFeatureDescriptorForFeatureWithName(featureViewModel.FeatureName).FeatureValueDescriptors.SingleOrDefault(e => e.Name == obj.FeatureValues[0]) != null;

                    if (!obj.Enabled)
                    {
                        featureViewModel.Values.Remove(obj);
                    }
                }
            }
        }
        
        /// <summary>
        /// Same conversion as CreateFeature, used to restore the full step list after earlier
        /// removals.
        /// </summary>
        private ObservableCollection<SEFeatureValueViewModel> CreateValues(SEFeatureDAO features)
        {
            ObservableCollection<SEFeatureValueViewModel> converted = new ObservableCollection<SEFeatureValueViewModel>();
            foreach (SEFeatureValueDAO feature in features.Values)
            {
                converted.Add(new SEFeatureValueViewModel()
                {
                    DisplayValue = new StringsIds(feature.DisplayNameKey),
                    FeatureValues = feature.ValueKeys.ToArray()
                });
            }
            return converted;
        }

        /// <summary>
        /// In a BiCROS fitting only the receiver's connection counts; otherwise any connected
        /// instrument does.
        /// </summary>
        private bool IsHIsConnected()
        {
            if (IsBiCrosFitting)
            {
                return HearingSystem.IsBiCrosReceiverConnected();
            }
            else
            {
                return HearingSystem.AnyConnectedHearingInstruments();
            }
        }

        /// <summary>
        /// Mirrors IsHIsConnected: the receiver alone in a BiCROS fitting, the whole system
        /// otherwise.
        /// </summary>
        private bool IsHIsCharging()
        {
            if (IsBiCrosFitting)
            {
                return HearingSystem.IsBiCrosReceiverCharging();
            }
            else
            {
                return HearingSystem.IsHIsCharging();
            }
        }

        private IHearingInstrument GetHearingInstrumentWithBestAvailableState()
        {
            if (IsBiCrosFitting)
            {
                return HearingSystem.GetBiCrosReceiver();
            }
            else
            {
                return HearingSystem.GetHearingInstrumentWithBestAvailableState();
            }
        }
    }
}
