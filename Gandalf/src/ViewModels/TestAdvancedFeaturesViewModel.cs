/*
 * Exposes the current values of the Sound Enhancer and Tinnitus Manager features of the hearing
 * system's selected program to a view, and lets the view reset each group or step one feature to
 * its next value. The constructor resolves the hearing model singleton, subscribes to its
 * hearing-system swaps and attaches to the current system by hooking both instruments and every
 * program on them. Any relevant instrument property change or program feature-value change raises
 * change notification for every property, so the computed properties below are re-read on demand
 * rather than cached. A modification reads the current value from one connected instrument and
 * writes the next index to every connected instrument.
 */
using System;
using System.Linq.Expressions;
using MvvmCross;
using MvvmCross.ViewModels;
using MvvmCross.Commands;
using CyveZo.App.Common;
using CyveZo.App.Model;

namespace Gandalf.ViewModels
{
    /// <summary>
    /// Every bound property is computed from hearingSystem, hiLeft and hiRight on each read, so
    /// these fields must be filled by AttachToHearingSystem before a view binds; the constructor
    /// does this as its last step.
    /// </summary>
    public class TestAdvancedFeaturesViewModel : MvxViewModel
    {
        private IHearingModel hearingModel;
        private IHearingSystem hearingSystem;
        /// <summary>
        /// hiLeft and hiRight are copies of hearingSystem.Left and hearingSystem.Right taken at
        /// attach time and replaced on every attach; the side checks below compare their states and
        /// selected program indices.
        /// </summary>
        private IHearingInstrument hiLeft;
        private IHearingInstrument hiRight;

        public MvxCommand OnResetSoundEnhancerCommand { get; private set; }
        public MvxCommand OnModifySoundEnhancerPNRCommand { get; private set; }
        public MvxCommand OnModifySoundEnhancerBeamwidthLevelCommand { get; private set; }
        public MvxCommand OnModifySoundEnhancerBandsplitLevelCommand { get; private set; }
        public MvxCommand OnModifySoundEnhancerSpeechFocusCommand { get; private set; }
        public MvxCommand OnModifySoundEnhancerWindNoiseReductionCommand { get; private set; }

        public MvxCommand OnResetTinnitusManagerCommand { get; private set; }
        public MvxCommand OnModifyTinnitusManagerAmplitudeModulationCommand { get; private set; }
        public MvxCommand OnModifyTinnitusManagerHighpassCutoffFrequencyCommand { get; private set; }
        public MvxCommand OnModifyTinnitusManagerLowpassCutoffFrequencyCommand { get; private set; }
        public MvxCommand OnModifyTinnitusManagerNatucyveZosUnifiedCommand { get; private set; }

        /// <summary>
        /// The predicate runs against the selected program of the instrument returned by
        /// GetConnectedHearingInstrument; when that returns null the result is false and the
        /// predicate is never called.
        /// </summary>
        private bool EvaluateSelectedProgram(Func<IProgram, bool> predicate)
        {
            IHearingInstrument connectedInstrument = hearingSystem.GetConnectedHearingInstrument();
            return connectedInstrument is not null && predicate(connectedInstrument.SelectedProgram);
        }

        /// <summary>
        /// True only when HearingSystemFullyConnected holds, the two sides cannot show different
        /// programs, and the instrument on the given side has a current value name for the feature.
        /// Example: Independent configuration with left on program 0 and right on program 2 gives
        /// false, so labels and modify actions are disabled while the sides disagree, even if the
        /// feature exists.
        /// </summary>
        private bool IsFeatureEnabled(string featureName, HearingInstrumentSide side)
        {
            if (hearingSystem.HearingSystemFullyConnected() &&
                (hearingSystem.Configuration != HearingSystemConfiguration.Independent || hiLeft.SelectedProgramIndex == hiRight.SelectedProgramIndex))
            {
                IHearingInstrument instrument = hearingSystem.InstrumentForSide(side);
                if (instrument.SelectedProgram.GetCurrentFeatureValueNameForFeatureWithName(featureName) != null)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The side comes from GetConnectedHearingInstrument; with no connected instrument the
        /// result is false without any feature lookup.
        /// </summary>
        private bool IsFeatureEnabled(string featureName)
        {
            IHearingInstrument connectedInstrument = hearingSystem.GetConnectedHearingInstrument();
            return connectedInstrument is not null && IsFeatureEnabled(featureName, connectedInstrument.Side);
        }

        /// <summary>
        /// Looser than IsFeatureEnabled: a value is shown with only one instrument connected,
        /// because the Independent check blocks only when both are connected and their program
        /// indices differ. Example: Independent, left connected on program 1, right not connected:
        /// the condition passes and the left value name is returned. "N/A" is returned for a
        /// NotConnected configuration, a not-connected side, or a feature with no current value
        /// name.
        /// </summary>
        private string GetCurrentFeatureValueNameForFeature(string featureName, HearingInstrumentSide side)
        {
            HearingSystemConfiguration configuration = hearingSystem.Configuration;

            if (configuration != HearingSystemConfiguration.NotConnected &&
                (configuration != HearingSystemConfiguration.Independent || hiLeft.State != HearingInstrumentState.Connected || hiRight.State != HearingInstrumentState.Connected ||
                 hiLeft.SelectedProgramIndex == hiRight.SelectedProgramIndex))
            {
                IHearingInstrument instrument = hearingSystem.InstrumentForSide(side);
                if (instrument.State != HearingInstrumentState.NotConnected)
                {
                    string currentFeatureValueName = instrument.SelectedProgram.GetCurrentFeatureValueNameForFeatureWithName(featureName);
                    if (currentFeatureValueName != null)
                    {
                        return currentFeatureValueName;
                    }
                }
            }

            return "N/A";
        }

        private string GetCurrentFeatureValueNameForFeature(string featureName)
        {
            // Uses GetHearingInstrumentWithBestAvailableState rather than
            // GetConnectedHearingInstrument, so a displayed value can come from an instrument that
            // is not fully connected; only the NotConnected state short-circuits to "N/A".
            IHearingInstrument connectedInstrument = hearingSystem.GetHearingInstrumentWithBestAvailableState();
            return connectedInstrument.State != HearingInstrumentState.NotConnected
                ? GetCurrentFeatureValueNameForFeature(featureName, connectedInstrument.Side) : "N/A";
        }

        #region Properties showing the current states of the Sound Enhancer features
        /// <summary>
        /// Reset is enabled as soon as the selected program of the connected instrument reports any
        /// changed Sound Enhancer feature.
        /// </summary>
        public bool ResetSoundEnhancerAllowed => EvaluateSelectedProgram(p => p.AnyChangedSoundEnhancerFeatures());
        /// <summary>
        /// The label-enabled and modify-allowed properties share one check, while the current-value
        /// text uses the looser check, so a value can be shown on a disabled label when only one
        /// side is connected.
        /// </summary>
        public bool SoundEnhancerPNRValueLabelEnabled => IsFeatureEnabled("Pnr.Mode");
        public string SoundEnhancerPNRCurrentValue => GetCurrentFeatureValueNameForFeature("Pnr.Mode");
        public bool ModifySoundEnhancerPNRAllowed => IsFeatureEnabled("Pnr.Mode");

        public bool SoundEnhancerBeamwidthLevelValueLabelEnabled => IsFeatureEnabled("Directionality.BeamwidthLevel");
        public string SoundEnhancerBeamwidthLevelCurrentValue => GetCurrentFeatureValueNameForFeature("Directionality.BeamwidthLevel");
        public bool ModifySoundEnhancerBeamwidthLevelAllowed => IsFeatureEnabled("Directionality.BeamwidthLevel");

        public bool SoundEnhancerBandsplitLevelValueLabelEnabled => IsFeatureEnabled("Directionality.BandsplitLevel");
        public string SoundEnhancerBandsplitLevelCurrentValue => GetCurrentFeatureValueNameForFeature("Directionality.BandsplitLevel");
        public bool ModifySoundEnhancerBandsplitLevelAllowed => IsFeatureEnabled("Directionality.BandsplitLevel");

        public bool SoundEnhancerSpeechFocusValueLabelEnabled => IsFeatureEnabled("Speech.Focus");
        public string SoundEnhancerSpeechFocusCurrentValue => GetCurrentFeatureValueNameForFeature("Speech.Focus");
        public bool ModifySoundEnhancerSpeechFocusAllowed => IsFeatureEnabled("Speech.Focus");

        public bool SoundEnhancerWindNoiseReductionValueLabelEnabled => IsFeatureEnabled("WindNoiseReduction");
        public string SoundEnhancerWindNoiseReductionCurrentValue => GetCurrentFeatureValueNameForFeature("WindNoiseReduction");
        public bool ModifySoundEnhancerWindNoiseReductionAllowed => IsFeatureEnabled("WindNoiseReduction");
        #endregion

        #region Properties showing the current states of the Tinnitus Manager features
        /// <summary>
        /// Same rule as the Sound Enhancer reset, applied to Tinnitus Manager features.
        /// </summary>
        public bool ResetTinnitusManagerAllowed => EvaluateSelectedProgram(p => p.AnyChangedTinnitusManagerFeatures());
        public bool TinnitusManagerAmplitudeModulationValueLabelEnabled => IsFeatureEnabled("Tsg.AmplitudeModulationAttenuation");
        public string TinnitusManagerAmplitudeModulationCurrentValue => GetCurrentFeatureValueNameForFeature("Tsg.AmplitudeModulationAttenuation");
        public bool ModifyTinnitusManagerAmplitudeModulationAllowed => IsFeatureEnabled("Tsg.AmplitudeModulationAttenuation");

        public bool TinnitusManagerHighpassCutoffFrequencyValueLabelEnabled => IsFeatureEnabled("Tsg.HighpassCutoffFrequency");
        public string TinnitusManagerHighpassCutoffFrequencyCurrentValue => GetCurrentFeatureValueNameForFeature("Tsg.HighpassCutoffFrequency");
        public bool ModifyTinnitusManagerHighpassCutoffFrequencyAllowed => IsFeatureEnabled("Tsg.HighpassCutoffFrequency");

        public bool TinnitusManagerLowpassCutoffFrequencyValueLabelEnabled => IsFeatureEnabled("Tsg.LowpassCutoffFrequency");
        public string TinnitusManagerLowpassCutoffFrequencyCurrentValue => GetCurrentFeatureValueNameForFeature("Tsg.LowpassCutoffFrequency");
        public bool ModifyTinnitusManagerLowpassCutoffFrequencyAllowed => IsFeatureEnabled("Tsg.LowpassCutoffFrequency");

        /// <summary>
        /// "Tsg.NaturalSound" is checked and shown per side with an explicit side, unlike the other
        /// features, which follow the connected instrument's side.
        /// </summary>
        public bool TinnitusManagerNatucyveZosLeftValueLabelEnabled => IsFeatureEnabled("Tsg.NaturalSound", HearingInstrumentSide.Left);
        public bool TinnitusManagerNatucyveZosRightValueLabelEnabled => IsFeatureEnabled("Tsg.NaturalSound", HearingInstrumentSide.Right);
        public string TinnitusManagerNatucyveZosLeftCurrentValue => GetCurrentFeatureValueNameForFeature("Tsg.NaturalSound", HearingInstrumentSide.Left);
        public string TinnitusManagerNatucyveZosRightCurrentValue => GetCurrentFeatureValueNameForFeature("Tsg.NaturalSound", HearingInstrumentSide.Right);
        /// <summary>
        /// Modifying uses the separate "Tsg.NaturalSound.Unified" feature name, so its availability
        /// is decided independently of the two per-side labels.
        /// </summary>
        public bool ModifyTinnitusManagerNatucyveZosUnifiedAllowed => IsFeatureEnabled("Tsg.NaturalSound.Unified");
        #endregion

        /// <summary>
        /// Subscribes on every program in AllPrograms, not only the selected one, so switching
        /// programs needs no resubscription. The closing RaiseAllPropertiesChanged refreshes the
        /// view against the newly attached system.
        /// </summary>
        private void AttachToHearingSystem(IHearingSystem newHearingSystem)
        {
            hearingSystem = newHearingSystem;

            hiLeft = hearingSystem.Left;
            hiRight = hearingSystem.Right;

            hiLeft.PropertyChanged += HearingInstrumentPropertyChanged;
            foreach (IProgram program in hiLeft.AllPrograms)
            {
                program.DefaultFeatureValuesChanged += ProgramOnDefaultFeatureValuesChanged;
                program.CurrentFeatureValuesChanged += ProgramOnCurrentFeatureValuesChanged;
            }

            hiRight.PropertyChanged += HearingInstrumentPropertyChanged;
            foreach (IProgram program in hiRight.AllPrograms)
            {
                program.DefaultFeatureValuesChanged += ProgramOnDefaultFeatureValuesChanged;
                program.CurrentFeatureValuesChanged += ProgramOnCurrentFeatureValuesChanged;
            }

            RaiseAllPropertiesChanged();
        }

        /// <summary>
        /// Unhooks through the given system's Left and Right rather than the cached hiLeft and
        /// hiRight, so it must receive the same system that was attached for the removed handlers
        /// to match the added ones.
        /// </summary>
        private void DetachFromHearingSystem(IHearingSystem oldHearingSystem)
        {
            oldHearingSystem.Left.PropertyChanged -= HearingInstrumentPropertyChanged;
            foreach (IProgram program in oldHearingSystem.Left.AllPrograms)
            {
                program.DefaultFeatureValuesChanged -= ProgramOnDefaultFeatureValuesChanged;
                program.CurrentFeatureValuesChanged -= ProgramOnCurrentFeatureValuesChanged;
            }

            oldHearingSystem.Right.PropertyChanged -= HearingInstrumentPropertyChanged;
            foreach (IProgram program in oldHearingSystem.Right.AllPrograms)
            {
                program.DefaultFeatureValuesChanged -= ProgramOnDefaultFeatureValuesChanged;
                program.CurrentFeatureValuesChanged -= ProgramOnCurrentFeatureValuesChanged;
            }
        }

        /// <summary>
        /// Commands are created before attaching, so they exist when AttachToHearingSystem raises
        /// its change notifications.
        /// </summary>
        public TestAdvancedFeaturesViewModel()
        {
            OnResetSoundEnhancerCommand = new MvxCommand(OnResetSoundEnhancer);
            OnModifySoundEnhancerPNRCommand = new MvxCommand(OnModifySoundEnhancerPNR);
            OnModifySoundEnhancerBeamwidthLevelCommand = new MvxCommand(OnModifySoundEnhancerBeamwidthLevel);
            OnModifySoundEnhancerBandsplitLevelCommand = new MvxCommand(OnModifySoundEnhancerBandsplitLevel);
            OnModifySoundEnhancerSpeechFocusCommand = new MvxCommand(OnModifySoundEnhancerSpeechFocus);
            OnModifySoundEnhancerWindNoiseReductionCommand = new MvxCommand(OnModifySoundEnhancerWindNoiseReduction);

            OnResetTinnitusManagerCommand = new MvxCommand(OnResetTinnitusManager);
            OnModifyTinnitusManagerAmplitudeModulationCommand = new MvxCommand(OnModifyTinnitusManagerAmplitudeModulation);
            OnModifyTinnitusManagerHighpassCutoffFrequencyCommand = new MvxCommand(OnModifyTinnitusManagerHighpassCutoffFrequency);
            OnModifyTinnitusManagerLowpassCutoffFrequencyCommand = new MvxCommand(OnModifyTinnitusManagerLowpassCutoffFrequency);
            OnModifyTinnitusManagerNatucyveZosUnifiedCommand = new MvxCommand(OnModifyTinnitusManagerNatucyveZosUnified);

            // The model subscription made here is removed only in ViewDestroy when the view is
            // finishing.
            hearingModel = Mvx.IoCProvider.GetSingleton<IHearingModel>();
            hearingModel.CurrentHearingSystemChanged += HearingModelOnCurrentHearingSystemChanged;
            AttachToHearingSystem(hearingModel.CurrentHearingSystem);
        }

        /// <summary>
        /// Detaching first stops the old system's instruments and programs from raising refreshes
        /// into this view model after the swap.
        /// </summary>
        private void HearingModelOnCurrentHearingSystemChanged(IHearingSystem oldHearingSystem, IHearingSystem newHearingSystem)
        {
            DetachFromHearingSystem(oldHearingSystem);
            AttachToHearingSystem(newHearingSystem);
        }

        /// <summary>
        /// Subscriptions are dropped only when viewFinishing is true; otherwise they stay in place
        /// and the view model keeps tracking the hearing system.
        /// </summary>
        public override void ViewDestroy(bool viewFinishing = true)
        {
            if (viewFinishing)
            {
                hearingModel.CurrentHearingSystemChanged -= HearingModelOnCurrentHearingSystemChanged;
                DetachFromHearingSystem(hearingSystem);
            }

            base.ViewDestroy(viewFinishing);
        }

        /// <summary>
        /// Detaches from whichever system is current at collection time.
        /// </summary>
        ~TestAdvancedFeaturesViewModel()
        {
            DetachFromHearingSystem(hearingSystem);
        }

        /// <summary>
        /// Only changes to State, SelectedProgramIndex and ApplyingRemoteFineTuningPackage trigger
        /// a refresh; the names are obtained through PropertyUtility.GetPropertyName on hi, and any
        /// other property change is ignored.
        /// </summary>
        private void HearingInstrumentPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            IHearingInstrument hi = sender as IHearingInstrument;

            if (e.PropertyName == PropertyUtility.GetPropertyName(() => hi.State) ||
                e.PropertyName == PropertyUtility.GetPropertyName(() => hi.SelectedProgramIndex) ||
                e.PropertyName == PropertyUtility.GetPropertyName(() => hi.ApplyingRemoteFineTuningPackage))
            {
                RaiseAllPropertiesChanged();
            }
        }

        /// <summary>
        /// Every property depends on the selected program's feature values, so a default-value
        /// change refreshes everything.
        /// </summary>
        private void ProgramOnDefaultFeatureValuesChanged()
        {
            RaiseAllPropertiesChanged();
        }

        /// <summary>
        /// Current-value changes, including those caused by this view model's own commands, refresh
        /// everything and thereby update the displayed values.
        /// </summary>
        private void ProgramOnCurrentFeatureValuesChanged()
        {
            RaiseAllPropertiesChanged();
        }

        /// <summary>
        /// Resets the selected program of each connected instrument, so in a binaural setup both
        /// sides are reset together.
        /// </summary>
        private void ResetSoundEnhancer()
        {
            foreach (IHearingInstrument hearingInstrument in hearingSystem.GetConnectedHearingInstruments())
            {
                hearingInstrument.SelectedProgram.ResetSoundEnhancerFeatures(true);
            }
        }

        private void ResetTinnitusManager()
        {
            foreach (IHearingInstrument hearingInstrument in hearingSystem.GetConnectedHearingInstruments())
            {
                hearingInstrument.SelectedProgram.ResetTinnitusManagerFeatures(true);
            }
        }

        /// <summary>
        /// Steps a feature to its next value, wrapping after the last. The current index is read
        /// only from the instrument returned by GetConnectedHearingInstrument, and the new index is
        /// then written to every connected instrument, so both sides end on the same index. A
        /// missing descriptor or an index of -1 leaves everything unchanged.
        /// </summary>
        private void ModifyFeatureWithName(string featureName)
        {
            IProgram connectedProgram = hearingSystem.GetConnectedHearingInstrument().SelectedProgram;

            FeatureDescriptor featureDescriptor = connectedProgram.GetFeatureDescriptorForFeatureWithName(featureName);
            if (featureDescriptor != null)
            {
                int indexForCurrentFeatureValue = connectedProgram.GetIndexOfCurrentFeatureValueForFeatureWithName(featureName);
                if (indexForCurrentFeatureValue != -1)
                {
                    // Wraps by the number of value descriptors. Example: 3 descriptors and current
                    // index 2 give (2 + 1) % 3 = 0, back to the first value; index 0 gives 1.
                    indexForCurrentFeatureValue = (indexForCurrentFeatureValue + 1) % featureDescriptor.FeatureValueDescriptors.Count;
                    foreach (IHearingInstrument instrument in hearingSystem.GetConnectedHearingInstruments())
                    {
                        instrument.SelectedProgram.SetCurrentFeatureValueToFeatureValueWithIndex(featureName, indexForCurrentFeatureValue, true);
                    }
                }
            }
        }

        #region Command handlers for the Sound Enhancer features
        private void OnResetSoundEnhancer()
        {
            ResetSoundEnhancer();
        }
            
        /// <summary>
        /// Each handler passes the same feature name string its matching properties use; if the two
        /// differ, a command acts on a different feature than the label shows.
        /// </summary>
        private void OnModifySoundEnhancerPNR()
        {
            ModifyFeatureWithName("Pnr.Mode");
        }

        private void OnModifySoundEnhancerBeamwidthLevel()
        {
            ModifyFeatureWithName("Directionality.BeamwidthLevel");
        }

        private void OnModifySoundEnhancerBandsplitLevel()
        {
            ModifyFeatureWithName("Directionality.BandsplitLevel");
        }

        private void OnModifySoundEnhancerSpeechFocus()
        {
            ModifyFeatureWithName("Speech.Focus");
        }

        private void OnModifySoundEnhancerWindNoiseReduction()
        {
            ModifyFeatureWithName("WindNoiseReduction");
        }
        #endregion

        #region Command handlers for the Tinnitus Manager features
        /// <summary>
        /// Resets Tinnitus Manager features on every connected instrument through
        /// ResetTinnitusManager.
        /// </summary>
        private void OnResetTinnitusManager()
        {
            ResetTinnitusManager();
        }

        private void OnModifyTinnitusManagerAmplitudeModulation()
        {
            ModifyFeatureWithName("Tsg.AmplitudeModulationAttenuation");
        }

        private void OnModifyTinnitusManagerHighpassCutoffFrequency()
        {
            ModifyFeatureWithName("Tsg.HighpassCutoffFrequency");
        }

        private void OnModifyTinnitusManagerLowpassCutoffFrequency()
        {
            ModifyFeatureWithName("Tsg.LowpassCutoffFrequency");
        }

        /// <summary>
        /// Steps the unified feature, whose name differs from the per-side "Tsg.NaturalSound"
        /// values shown in the labels.
        /// </summary>
        private void OnModifyTinnitusManagerNatucyveZosUnified()
        {
            ModifyFeatureWithName("Tsg.NaturalSound.Unified");
        }
        #endregion
    }
}
