/*
 * Builds three step sliders for a favorite's sound enhancer settings (noise, speech and wind) from
 * the feature list that SEViewModel.LoadFeatures returns. The constructor picks each feature by
 * exact name. It creates that feature's StepIndicator through a ref parameter and keeps the
 * feature's data object in a paired field. ReflectFromFavorite then finds the favorite's program
 * and updates each slider. For each slider it drops values the program does not describe, sets the
 * selected and default steps, and shows or hides the slider. ContainsSoundEnhancerFeatures tells
 * whether any slider ended up visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.FineTuning;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using CyveZo.App.Model;

namespace Gandalf.ViewModels.Favorites
{
    public class SoundEnhancerSliderViewModel : MvxViewModel
    {
        StepIndicator noiseSlider;
        SEFeatureDAO noise;
        StepIndicator speechSlider;
        SEFeatureDAO speech;
        StepIndicator windSlider;
        SEFeatureDAO wind;

        bool containsSoundEnhancerFeatures;
        public bool ContainsSoundEnhancerFeatures
        {
            get => containsSoundEnhancerFeatures;
            set => SetProperty(ref containsSoundEnhancerFeatures, value);
        }

        public StepIndicator NoiseSlider
        {
            get => noiseSlider;
            private set => SetProperty(ref noiseSlider, value);
        }

        public StepIndicator SpeechSlider
        {
            get => speechSlider;
            private set => SetProperty(ref speechSlider, value);
        }

        public StepIndicator WindSlider
        {
            get => windSlider;
            private set => SetProperty(ref windSlider, value);
        }

        public SoundEnhancerSliderViewModel(IHearingModel hearingModel)
        {
            SEFeaturesDAO featuresDao = SEViewModel.LoadFeatures(hearingModel);
            // Single throws if zero or more than one loaded feature carries the name, so
            // construction fails whenever any of the three features is absent.
            noise = CreateFeatureIndicator(ref noiseSlider, featuresDao.Features.Single(e => e.FeatureName == "Pnr.Mode"));
            speech = CreateFeatureIndicator(ref speechSlider, featuresDao.Features.Single(e => e.FeatureName == "Speech.Focus"));
            wind = CreateFeatureIndicator(ref windSlider, featuresDao.Features.Single(e => e.FeatureName == "WindNoiseReduction"));
        }

        /// <summary>
        /// Writes the new indicator straight into the backing field through the ref parameter, so
        /// no property change notification is raised. Steps starts as the full value count and is
        /// narrowed later.
        /// </summary>
        SEFeatureDAO CreateFeatureIndicator(ref StepIndicator indicator, SEFeatureDAO dao)
        {
            indicator = new StepIndicator();
            indicator.Title.Text = new Classes.StringsIds(dao.FeatureNameKey);
            indicator.Steps = dao.Values.Count;
            return dao;
        }

        internal void ReflectFromFavorite(Gandalf.Favorites.Favorite favorite)
        {
            // The program comes from the hearing model registered in the IoC container, not the
            // one passed to the constructor. It is picked by the favorite's stored program index.
            IProgram baseProgram = Mvx.IoCProvider.GetSingleton<IHearingModel>().CurrentHearingSystem.GetHearingInstrumentWithBestAvailableState().GetProgramForIndex((ProgramIndex)favorite.ProgramIndex);
            UpdateIndicatorWithFavorite(noiseSlider, noise, favorite.NoiseValue, baseProgram);
            UpdateIndicatorWithFavorite(speechSlider, speech, favorite.SpeechValue, baseProgram);
            UpdateIndicatorWithFavorite(windSlider, wind, favorite.WindValue, baseProgram);

            // True when at least one slider survived UpdateIndicatorWithFavorite as visible.
            ContainsSoundEnhancerFeatures = noiseSlider.Visible || speechSlider.Visible || windSlider.Visible;
        }

        /// <summary>
        /// Hides the slider when the program has no descriptor for the feature. Otherwise it
        /// restricts the feature's values to those the program describes and maps the favorite's
        /// value and the program default onto step indices.
        /// </summary>
        void UpdateIndicatorWithFavorite(StepIndicator indicator, SEFeatureDAO feature, string selectedValue, IProgram baseProgram)
        {
            if (baseProgram.GetFeatureDescriptorForFeatureWithName(feature.FeatureName) != null)
            {
                string defaultValue = baseProgram.GetDefaultFeatureValueNameForFeatureWithName(feature.FeatureName);
                List<SEFeatureValueDAO> values = feature.Values.ToList();

                // Loops over a ToArray copy so that removing from values inside the loop is
                // allowed. Only each entry's first ValueKey is checked against the program's value
                // names. For example, values [A,B,C] with the program describing A and C leave
                // [A,C], and a favorite value of C gives step 1.
                foreach (SEFeatureValueDAO value in values.ToArray())
                {
                    if (baseProgram.GetFeatureDescriptorForFeatureWithName(feature.FeatureName).FeatureValueDescriptors.SingleOrDefault(e => e.Name == value.ValueKeys[0]) == null)
                    {
                        values.Remove(value);
                    }
                }

                SEFeatureValueDAO selectedValueDao = values.FirstOrDefault(e => e.ValueKeys.Contains(selectedValue));
                SEFeatureValueDAO defaultValueDao = values.FirstOrDefault(e => e.ValueKeys.Contains(defaultValue));
                // A value that matches no offered entry leaves the DAO null and hides the slider.
                if (selectedValueDao != null && defaultValueDao != null)
                {
                    // Steps are indices into the pruned value list.
                    indicator.SelectedStep = values.IndexOf(selectedValueDao);
                    indicator.DefaultStep = values.IndexOf(defaultValueDao);
                    indicator.Visible = true;
                    indicator.ValueTitle.Text = new Classes.StringsIds(selectedValueDao.DisplayNameKey);
                }
                else
                {
                    indicator.Visible = false;
                }

                // Set in both branches, so Steps reflects the pruned count even when the slider is
                // hidden.
                indicator.Steps = values.Count;
            }
            else
            {
                indicator.Visible = false;
            }
        }
    }
}
