/*
 * Drives the noise control's pair of cutoff frequencies, picked from fixed step lists. The left
 * side writes "Tsg.HighpassCutoffFrequency" and the right side writes "Tsg.LowpassCutoffFrequency"
 * to every instrument of the current hearing system. The static constructor builds two lists once.
 * Each instance constructor then picks one of them into the shared static TSGFrequencyValues,
 * which FindFrequenceWithValue and Values read, so all instances see the list chosen by the most
 * recently constructed one. The owning TSGViewModel pushes device state in through the Set*Value
 * methods. The select commands record a tracking event, update the bound property and write the
 * value to the devices.
 */
using System.Collections.Generic;

using Gandalf.Managers;

using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;

using CyveZo.App.Model;
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.Gandalf;
using CyveZo.App.Tracking.Gandalf.Extensions;

namespace Gandalf.ViewModels.FineTuning
{
    public class TSGNoiseViewModel : MvxViewModel
    {
        /// <summary>
        /// Shared by every instance and by the static lookup; each constructor overwrites it with
        /// the list matching its hearing instrument.
        /// </summary>
        public static List<TSGFrequenceValue> TSGFrequencyValues;

        private bool enabled;
        private bool selected;
        private float amplitude;
        private MvxCommand<TSGFrequenceValue> selectLeftFrequenceCommand;
        private MvxCommand<TSGFrequenceValue> selectRightFrequenceCommand;
        private IMvxCommand click;
        private TSGFrequenceValue leftDefaultValue;
        private TSGFrequenceValue rightDefaultValue;
        private TSGFrequenceValue leftValue;
        private TSGFrequenceValue rightValue;
        private TSGViewModel owner;
        private TSGNatureAnimation natureAnimation;
        private readonly ITracker _tracker;

        /// <summary>
        /// Builds both step lists and gives each entry an evenly spaced slider Position before any
        /// instance exists.
        /// </summary>
        static TSGNoiseViewModel()
        {
            // Eleven steps: "Off" and 500 to 1500Hz on the left, 2000Hz usable on both sides, then
            // 3000 to 6000Hz and a second "Off" on the right.
            TSGFrequencyValuesP6 = new List<TSGFrequenceValue>
            {
                new TSGFrequenceValue {ValueKey = "FavoritesDetailsTsgHighpassValueOff", Value = "Off", Side = TSGFrequenceSide.Left},
                new TSGFrequenceValue {ValueKey = "FavoritesDetailsTsgHighpassValue500Hz", Value = "500Hz", Side = TSGFrequenceSide.Left},
                new TSGFrequenceValue {ValueKey = "FavoritesDetailsTsgHighpassValue750Hz", Value = "750Hz", Side = TSGFrequenceSide.Left},
                new TSGFrequenceValue {ValueKey = "FavoritesDetailsTsgHighpassValue1000Hz", Value = "1000Hz", Side = TSGFrequenceSide.Left},
                new TSGFrequenceValue {ValueKey = "FavoritesDetailsTsgHighpassValue1500Hz", Value = "1500Hz", Side = TSGFrequenceSide.Left},
                new TSGFrequenceValue {ValueKey = "FavoritesDetailsTsgHighpassValue2000Hz", Value = "2000Hz", Side = TSGFrequenceSide.Both},
                new TSGFrequenceValue {ValueKey = "FavoritesDetailsTsgLowpassValue3000Hz", Value = "3000Hz", Side = TSGFrequenceSide.Right},
                new TSGFrequenceValue {ValueKey = "FavoritesDetailsTsgLowpassValue4000Hz", Value = "4000Hz", Side = TSGFrequenceSide.Right},
                new TSGFrequenceValue {ValueKey = "FavoritesDetailsTsgLowpassValue5000Hz", Value = "5000Hz", Side = TSGFrequenceSide.Right},
                new TSGFrequenceValue {ValueKey = "FavoritesDetailsTsgLowpassValue6000Hz", Value = "6000Hz", Side = TSGFrequenceSide.Right},
                new TSGFrequenceValue {ValueKey = "FavoritesDetailsTsgLowpassValueOff", Value = "Off", Side = TSGFrequenceSide.Right},
            };
            // Same steps as the first list plus an 8000Hz right-side step before the right "Off",
            // giving twelve entries.
            TSGFrequencyValuesDooku = new List<TSGFrequenceValue>
            {
                new TSGFrequenceValue {ValueKey = "FavoritesDetailsTsgHighpassValueOff", Value = "Off", Side = TSGFrequenceSide.Left},
                new TSGFrequenceValue {ValueKey = "FavoritesDetailsTsgHighpassValue500Hz", Value = "500Hz", Side = TSGFrequenceSide.Left},
                new TSGFrequenceValue {ValueKey = "FavoritesDetailsTsgHighpassValue750Hz", Value = "750Hz", Side = TSGFrequenceSide.Left},
                new TSGFrequenceValue {ValueKey = "FavoritesDetailsTsgHighpassValue1000Hz", Value = "1000Hz", Side = TSGFrequenceSide.Left},
                new TSGFrequenceValue {ValueKey = "FavoritesDetailsTsgHighpassValue1500Hz", Value = "1500Hz", Side = TSGFrequenceSide.Left},
                new TSGFrequenceValue {ValueKey = "FavoritesDetailsTsgHighpassValue2000Hz", Value = "2000Hz", Side = TSGFrequenceSide.Both},
                new TSGFrequenceValue {ValueKey = "FavoritesDetailsTsgLowpassValue3000Hz", Value = "3000Hz", Side = TSGFrequenceSide.Right},
                new TSGFrequenceValue {ValueKey = "FavoritesDetailsTsgLowpassValue4000Hz", Value = "4000Hz", Side = TSGFrequenceSide.Right},
                new TSGFrequenceValue {ValueKey = "FavoritesDetailsTsgLowpassValue5000Hz", Value = "5000Hz", Side = TSGFrequenceSide.Right},
                new TSGFrequenceValue {ValueKey = "FavoritesDetailsTsgLowpassValue6000Hz", Value = "6000Hz", Side = TSGFrequenceSide.Right},
                new TSGFrequenceValue {ValueKey = "FavoritesDetailsTsgLowpassValue8000Hz", Value = "8000Hz", Side = TSGFrequenceSide.Right},
                new TSGFrequenceValue {ValueKey = "FavoritesDetailsTsgLowpassValueOff", Value = "Off", Side = TSGFrequenceSide.Right},
            };
            // Position runs from 0 to 1 in equal steps; with eleven entries each step is 1/10, so
            // 2000Hz at index 5 sits at 0.5.
            for (int i = 0; i < TSGFrequencyValuesP6.Count; ++i)
            {
                TSGFrequencyValuesP6[i].Position = (float)i / (float)(TSGFrequencyValuesP6.Count - 1);
            }
            for (int i = 0; i < TSGFrequencyValuesDooku.Count; ++i)
            {
                // With twelve entries the step is 1/11, so the same 2000Hz entry lands at 5/11,
                // about 0.45, instead of 0.5.
                TSGFrequencyValuesDooku[i].Position = (float)i / (float)(TSGFrequencyValuesDooku.Count - 1);
            }
            TSGFrequencyValues = TSGFrequencyValuesP6; // use p6 as the default
        }

        public static readonly List<TSGFrequenceValue> TSGFrequencyValuesP6;
        public static readonly List<TSGFrequenceValue> TSGFrequencyValuesDooku;

        public TSGNoiseViewModel(TSGViewModel owner, ITracker tracker)
        {
            this.owner = owner;

            // Clicking the noise control sends "Off" to the owner's natural sounds, so the natural
            // sound selection is cleared in favour of noise.
            this.click = new MvxCommand(() =>
            {
                this.owner.NaturalSounds.SelectedButton("Off", true);
            });
            // Reads the hearing model through the owner's owner, so the owning TSGViewModel must
            // have its owner set before it creates this instance.
            var hearingInstrument = owner.Owner.hearingModel.CurrentHearingSystem.GetHearingInstrumentWithBestAvailableState();
            // Replaces the shared static list, which changes what FindFrequenceWithValue and
            // Values return for every instance.
            if (hearingInstrument.GainInfo.IsDooku)
            {
                TSGFrequencyValues = TSGFrequencyValuesDooku;
            }
            else
            {
                TSGFrequencyValues = TSGFrequencyValuesP6;
            }

            // Index 1 is 500Hz in both lists, and the last index is the right-side "Off", so a
            // fresh control starts at 500Hz with no low-pass cut.
            this.LeftValue = this.LeftDefaultValue = TSGFrequencyValues[1];
            this.RightValue = this.RightDefaultValue = TSGFrequencyValues[TSGFrequencyValues.Count - 1];
            this.SelectLeftFrequenceCommand = new MvxCommand<TSGFrequenceValue>(this.SelectLeftFrequence);
            this.SelectRightFrequenceCommand = new MvxCommand<TSGFrequenceValue>(this.SelectRightFrequence);
            // The tracker is used only when a command runs, so assigning it after the commands are
            // created is sufficient.
            this._tracker = tracker;
        }

        /// <summary>
        /// Linear scan that returns the first entry whose side matches or is Both, and null when
        /// nothing matches. For example, "Off" with Left returns the first entry, not the
        /// right-side "Off", and "8000Hz" returns null while the first list is active.
        /// </summary>
        public static TSGFrequenceValue FindFrequenceWithValue(string value, TSGFrequenceSide side)
        {
            foreach (var freq in TSGFrequencyValues)
            {
                if (freq.Side == side || freq.Side == TSGFrequenceSide.Both)
                {
                    if (value == freq.Value)
                    {
                        return freq;
                    }
                }
            }
            return null;
        }

        public void SetLeftValue(string value)
        {
            // An unknown value string leaves LeftValue null; the same holds for the other three
            // setters below.
            this.LeftValue = FindFrequenceWithValue(value, TSGFrequenceSide.Left);
        }
        public void SetDefaultLeftValue(string value)
        {
            this.LeftDefaultValue = FindFrequenceWithValue(value, TSGFrequenceSide.Left);
        }
        public void SetRightValue(string value)
        {
            this.RightValue = FindFrequenceWithValue(value, TSGFrequenceSide.Right);
        }
        public void SetDefaultRightValue(string value)
        {
            this.RightDefaultValue = FindFrequenceWithValue(value, TSGFrequenceSide.Right);
        }

        /// <summary>
        /// The left slider sets the high-pass cutoff, so it is tracked as the low cutoff frequency.
        /// The event is recorded first, then the bound value is updated, then the new value is
        /// written to the selected program of each instrument in the system.
        /// </summary>
        private void SelectLeftFrequence(TSGFrequenceValue value)
        {
            var programManager = MvvmCross.Mvx.IoCProvider.GetSingleton<IProgramManager>();
            _tracker
                .TSGEvent()
                .SetLowCutoffFrequency((uint)programManager.GetCurrentSelectedProgramIndex()!, programManager.GetCurrentSelectedEnvironmentID(), value.Value, TrackSoundType(owner.VisibleControls));
            this.LeftValue = value;
            // Iterates all instruments of the current system, not only connected ones.
            foreach (var instrument in MvvmCross.Mvx.IoCProvider.GetSingleton<IHearingModel>().CurrentHearingSystem.Instruments)
            {
                instrument.SelectedProgram.SetCurrentFeatureValueForFeatureWithName("Tsg.HighpassCutoffFrequency", value.Value, true);
            }
        }

        /// <summary>
        /// Mirror of the left handler: the right slider sets the low-pass cutoff and is tracked as
        /// the high cutoff frequency.
        /// </summary>
        private void SelectRightFrequence(TSGFrequenceValue value)
        {
            var programManager = MvvmCross.Mvx.IoCProvider.GetSingleton<IProgramManager>();
            _tracker
                .TSGEvent()
                .SetHighCutoffFrequency((uint)programManager.GetCurrentSelectedProgramIndex()!, programManager.GetCurrentSelectedEnvironmentID(), value.Value, TrackSoundType(owner.VisibleControls));
            this.RightValue = value;
            foreach (var instrument in MvvmCross.Mvx.IoCProvider.GetSingleton<IHearingModel>().CurrentHearingSystem.Instruments)
            {
                instrument.SelectedProgram.SetCurrentFeatureValueForFeatureWithName("Tsg.LowpassCutoffFrequency", value.Value, true);
            }
        }

        public MvxCommand<TSGFrequenceValue> SelectLeftFrequenceCommand
        {
            get { return this.selectLeftFrequenceCommand; }
            set { this.SetProperty(ref this.selectLeftFrequenceCommand, value); }
        }

        public MvxCommand<TSGFrequenceValue> SelectRightFrequenceCommand
        {
            get { return this.selectRightFrequenceCommand; }
            set { this.SetProperty(ref this.selectRightFrequenceCommand, value); }
        }

        public List<TSGFrequenceValue> Values
        {
            get
            {
                // Returns the shared static list itself, so a binding reflects whichever list the
                // latest constructor chose.
                return TSGFrequencyValues;
            }
        }

        public TSGFrequenceValue LeftDefaultValue
        {
            get { return this.leftDefaultValue; }
            set { this.SetProperty(ref this.leftDefaultValue, value); }
        }
        public TSGFrequenceValue RightDefaultValue
        {
            get { return this.rightDefaultValue; }
            set { this.SetProperty(ref this.rightDefaultValue, value); }
        }

        public TSGFrequenceValue LeftValue
        {
            get { return this.leftValue; }
            set { this.SetProperty(ref this.leftValue, value); }
        }

        public TSGFrequenceValue RightValue
        {
            get { return this.rightValue; }
            set { this.SetProperty(ref this.rightValue, value); }
        }

        public bool Enabled
        {
            get { return this.enabled; }
            set { this.SetProperty(ref this.enabled, value); }
        }

        public bool Selected
        {
            get { return this.selected; }
            // Amplitude's getter depends on selected, so a change here also raises a change for
            // Amplitude.
            set { if (SetProperty(ref this.selected, value)) { RaisePropertyChanged(() => Amplitude); } }
        }

        public float Amplitude
        {
            // Reports 0 while not selected. The setter still stores the value, and it reappears as
            // soon as Selected becomes true.
            get { return selected ? this.amplitude : 0f; }
            set { this.SetProperty(ref this.amplitude, value); }
        }

        public TSGNatureAnimation NatureAnimation
        {
            get => natureAnimation;
            set
            {
                // Assigning any non-null animation first drops the amplitude to 0; assigning null
                // leaves the amplitude untouched.
                if (value != null)
                {
                    this.Amplitude = 0f;
                }

                SetProperty(ref natureAnimation, value);
            }
        }

        public IMvxCommand Click
        {
            get { return this.click; }
            set { this.SetProperty(ref this.click, value); }
        }

        /// <summary>
        /// Maps the visible-control flags to a tracking label. It yields an empty string when
        /// neither flag is set; when both are set, the amplitude check runs last, so "Sound
        /// Variation" wins.
        /// </summary>
        private string TrackSoundType(TSGControlVisible visibleControl)
        {
            string naturalSoundsBool = "";
            if (visibleControl.HasFlag(TSGControlVisible.NatucyveZos))
                naturalSoundsBool = "Nature Sounds";

            if (visibleControl.HasFlag(TSGControlVisible.AmplitudeModulation))
                naturalSoundsBool = "Sound Variation";

            return naturalSoundsBool;
        }
    }
}
