/*
 * Builds, caches and applies the smart adjustments offered for a hearing program. Definitions load
 * once from an embedded JSON resource and are filtered per program by price point, required or
 * excluded features and input mode; during streaming mix-in, fixed tone pairs or microphone-level
 * pairs are used instead. Results are cached per program index in one of six dictionaries, chosen
 * by mix-in state and call state, and all six are cleared when the current hearing system changes.
 * ApplyAdjustmentToInstrument snapshots an instrument's values on its first call per side, and
 * ApplyUndoAdjustmentToInstrument restores that snapshot and then clears it.
 */
namespace Gandalf.Home.SmartAdjust
{
    using System.Linq;
    using System.Reflection;
    using Gandalf;
    using Gandalf.Managers;
    using Gandalf.UserIntent;
    using Gandalf.Utils;
    using Newtonsoft.Json;
    using CyveZo.App.Common;
    using CyveZo.App.Model;
    using CyveZo.App.Model.UserIntent;
    using MvvmCross;
    using System.ComponentModel;
    using System.Collections.Generic;
    using System;
    using System.IO;
    using static CyveZo.App.Common.Extensions.EventExtensions;

    public class SmartAdjustmentManager : ISmartAdjustmentManager, INotifyPropertyChanged
    {
        /// <summary>
        /// Embedded resource holding the list of SmartAdjustmentDefinition entries deserialized in
        /// the constructor.
        /// </summary>
        const string AdjustmentResourceName = "Gandalf.Resources.SmartAdjustments.json";

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Cache of SmartAdjustments per program index used when no mix-in dictionary applies. The
        /// five below cover phone mix-in without and with a call, streaming accessory or TV
        /// streamer, and BTB mix-in without and with a call.
        /// </summary>
        Dictionary<int, SmartAdjustments> programs = new Dictionary<int, SmartAdjustments>();
        Dictionary<int, SmartAdjustments> mixInStateiPhone = new Dictionary<int, SmartAdjustments>();
        Dictionary<int, SmartAdjustments> mixInStateSas = new Dictionary<int, SmartAdjustments>();
        Dictionary<int, SmartAdjustments> mixInStateiPhoneCall = new Dictionary<int, SmartAdjustments>();
        Dictionary<int, SmartAdjustments> mixInStateBTB = new Dictionary<int, SmartAdjustments>();
        Dictionary<int, SmartAdjustments> mixInStateBTBCall = new Dictionary<int, SmartAdjustments>();

        private IHearingModel hearingModel;

        private List<SmartAdjustmentDefinition> smartAdjustments;

        public SmartAdjustmentManager()
        {
            var assembly = typeof(SmartAdjustmentManager).GetTypeInfo().Assembly;
            var stream = assembly.GetManifestResourceStream(AdjustmentResourceName);
            // The whole resource is read and deserialized once. If the resource name is not found,
            // GetManifestResourceStream returns null and constructing the StreamReader throws.
            smartAdjustments = JsonConvert.DeserializeObject<List<SmartAdjustmentDefinition>>((new StreamReader(stream)).ReadToEnd());

            hearingModel = Mvx.IoCProvider.GetSingleton<IHearingModel>();

            // Cached lists belong to the previous system's programs, so all caches are dropped
            // before listeners are notified.
            hearingModel.CurrentHearingSystemChanged += (o, n) => { ClearState(); PropertyChanged.Raise(this, "SelectedState"); };
        }

        private void ClearState()
        {
            programs.Clear();
            mixInStateiPhone.Clear();
            mixInStateSas.Clear();
            mixInStateiPhoneCall.Clear();
            mixInStateBTB.Clear();
            mixInStateBTBCall.Clear();
        }

        /// <summary>
        /// Picks the cache from the best-state instrument's mix-in state. BTB and phone mix-in are
        /// split further by whether a call is active, accessory and TV streamer share one cache,
        /// and every other state falls back to programs.
        /// </summary>
        private Dictionary<int, SmartAdjustments> GetSettingsForMixInStateAndIndex()
        {
            var hi = hearingModel.CurrentHearingSystem.GetHearingInstrumentWithBestAvailableState();
            var callManager = Mvx.IoCProvider.GetSingleton<ICallManager>();

            switch (hi.MixInState)
            {
                case HIMixInState.MixedWith_BTB: return callManager.IsInCall ? mixInStateBTBCall : mixInStateBTB;
                case HIMixInState.MixedWith_iPhone: return callManager.IsInCall ? mixInStateiPhoneCall : mixInStateiPhone;
                case HIMixInState.MixedWith_StreamingAccessory:
                case HIMixInState.MixedWith_TVStreamer: return mixInStateSas;
                default: return programs;
            }
        }

        /// <summary>
        /// Returns false when there are no instruments. Otherwise it checks the program at
        /// programIndex on the best-state instrument, and a definition passes only if all of these
        /// hold: the instrument's price point short form, as a string, is listed; every required
        /// feature has a descriptor and no excluded feature has one; the input mode is in
        /// EnabledWithInputModes when that list is non-empty; and the input mode is not in
        /// DisabledWithInputModes. With both mode lists empty, input mode never excludes a
        /// definition.
        /// </summary>
        private bool ValidAdjustment(int programIndex, SmartAdjustmentDefinition def)
        {
            if (hearingModel.CurrentHearingSystem.Instruments.Count == 0)
            {
                return false;
            }

            var hearingInstrument = hearingModel.CurrentHearingSystem.GetHearingInstrumentWithBestAvailableState();
            var program = hearingInstrument.GetProgramForIndex((ProgramIndex) programIndex);
            var supportedPricepoints = def.PricePointSupport;
            if (!supportedPricepoints.Contains(hearingInstrument.Info.ProductInfo.PricePointShortForm.ToString()))
            {
                return false;
            }
            if (def.RequiresFeaturesToBeAbsent.Count > 0 || def.RequiresFeaturesToBePresent.Count > 0)
            {
                foreach (var feature in def.RequiresFeaturesToBePresent)
                {
                    if (program.GetFeatureDescriptorForFeatureWithName(feature) == null)
                    {
                        return false;
                    }
                }
                foreach(var feature in def.RequiresFeaturesToBeAbsent)
                {
                    if(program.GetFeatureDescriptorForFeatureWithName(feature) != null)
                    {
                        return false;
                    }
                }
            }

            if (def.EnabledWithInputModes.Any() && def.EnabledWithInputModes.All(x => x != program.InputMode))
            {
                return false;
            }

            if (def.DisabledWithInputModes.Any(x => x == program.InputMode))
            {
                return false;
            }

            return true;
        }

        public SmartAdjustments GetAdjustmentFromEnvironment(int index, int environment = -1)
        {
            IHearingSystem hs = hearingModel.CurrentHearingSystem;
            var list = GetSettingsForMixInStateAndIndex();
            if (list.TryGetValue(index, out var sa))
            {
                // A cached entry is reused when it has at least one adjustment and either its
                // first adjustment's environment matches or environment is -1. An empty or
                // mismatching entry is removed and rebuilt, so the list.Add below never meets a
                // duplicate key.
                if (sa != null && sa.Adjustments.Count > 0)
                {
                    if (sa.Adjustments[0].EnvironmentId == environment || environment == -1)
                    {
                        return sa;
                    }
                }
                list.Remove(index);
            }

            // The new set carries the requested environment, and every definition added below has
            // that same EnvironmentId, which the first-element check above relies on.
            var smartAdjustments = new SmartAdjustments(environment);
            HIMixInState mixInState = hs.GetHearingInstrumentWithBestAvailableState().MixInState;
            // Without a streaming accessory, the JSON definitions for exactly this environment
            // that pass ValidAdjustment are used. With environment -1, only definitions whose
            // EnvironmentId is -1 match.
            if (mixInState == HIMixInState.MixedWithoutStreamingAccessory)
            {
                foreach (var sad in this.smartAdjustments)
                {
                    if (sad.EnvironmentId == environment && ValidAdjustment(index, sad))
                    {
                        smartAdjustments.Adjustments.Add(sad);
                    }
                }
            }
            else if (mixInState == HIMixInState.MixedWith_TVStreamer || mixInState == HIMixInState.MixedWith_StreamingAccessory)
            {
                // TV or accessory streaming gets a fixed pair: a bass boost of +6 bass and -6
                // treble, and a treble boost of the reverse, both with the middle band at 0.
                smartAdjustments.Adjustments.Add(new SmartAdjustmentDefinition()
                {
                    Bass = 6f,
                    Key = "SmartButtonTVMicromultimicBassBoost",
                    Middle = 0f,
                    Treble = -6f,
                    EnvironmentId = environment
                });
                smartAdjustments.Adjustments.Add(new SmartAdjustmentDefinition()
                {
                    Bass = -6f,
                    Key = "SmartButtonTVMicromultimicTrebleBoost",
                    Middle = 0f,
                    Treble = 6f,
                    EnvironmentId = environment
                });
            }
            else
            {
                // Every other mix-in state gets a focus option that lowers microphone volume by 12
                // and a hear-all option that raises it by 5. Only the key of the focus option
                // depends on whether a call is active.
                if (Mvx.IoCProvider.GetSingleton<ICallManager>().IsInCall)
                {
                    smartAdjustments.Adjustments.Add(new SmartAdjustmentDefinition()
                    {
                        MicrophoneVolume = -12f,
                        Key = "SmartButtonMixinCallFocus",
                        EnvironmentId = environment
                    });
                    smartAdjustments.Adjustments.Add(new SmartAdjustmentDefinition()
                    {
                        MicrophoneVolume = 5f,
                        Key = "SmartButtonMixinHearAll",
                        EnvironmentId = environment
                    });
                }
                else
                {
                    smartAdjustments.Adjustments.Add(new SmartAdjustmentDefinition()
                    {
                        MicrophoneVolume = -12f,
                        Key = "SmartButtonMixinStreamingFocus",
                        EnvironmentId = environment
                    });
                    smartAdjustments.Adjustments.Add(new SmartAdjustmentDefinition()
                    {
                        MicrophoneVolume = 5f,
                        Key = "SmartButtonMixinHearAll",
                        EnvironmentId = environment
                    });
                }
            }

            // Empty results are cached too, but they are rebuilt on the next call because the
            // reuse check needs at least one adjustment.
            list.Add(index, smartAdjustments);
            return smartAdjustments;
        }

        public void ApplyUndoAdjustmentToInstrument(IHearingInstrument instrument, SmartAdjustments smartAdjustments, SmartAdjustmentDefinition adj)
        {
            // Nothing changes, and the snapshot is kept, unless the instrument is connected with
            // user access.
            if (instrument.State != HearingInstrumentState.Connected_HaveUserAccess)
                return;

            var existingAdj =
                instrument.Side == HearingInstrumentSide.Left ? smartAdjustments.Left : smartAdjustments.Right;
            if (existingAdj != null)
            {
                var program = instrument.SelectedProgram;
                var measurementCommand = false;
                // A volume is restored only if the snapshot captured it, since it is left at its
                // default otherwise, and only if the instrument's value now differs from it.
                if (
                    existingAdj.MicrophoneVolume != default &&
                    instrument.MicrophoneVolume != existingAdj.MicrophoneVolume
                )
                {
                    instrument.MicrophoneVolume = existingAdj.MicrophoneVolume;
                    measurementCommand = true;
                }

                if (
                    existingAdj.DeviceVolume != default && instrument.DeviceVolume != existingAdj.DeviceVolume
                )
                {
                    instrument.DeviceVolume = existingAdj.DeviceVolume;
                    measurementCommand = true;
                }

  
                // Gain and the three feature indexes were always captured, so they are written
                // back unconditionally.
                instrument.SetGainInfo(existingAdj.Gain, false);
                program.SetCurrentFeatureValueToFeatureValueWithIndex("Pnr.Mode", existingAdj.PNR, false);
                program.SetCurrentFeatureValueToFeatureValueWithIndex("WindNoiseReduction", existingAdj.WNR, false);
                program.SetCurrentFeatureValueToFeatureValueWithIndex("Speech.Focus", existingAdj.SF, false);

                // DoneSound is set only when no volume was written.
                if (!measurementCommand)
                {
                    instrument.Melody = HearingInstrumentMelody.DoneSound;
                }
            }
            else
            {
                // With no snapshot, the selected program is reset to its fitted values. When adj
                // changes microphone volume and the current level differs from the default, the
                // default is restored first and false is passed to the reset.
                var measurementCommand = true;
                if (adj != null && !float.IsNaN(adj.MicrophoneVolume))
                {
                    if (!instrument.DefaultMicrophoneVolume.Equals(instrument.MicrophoneVolume)) {
                        instrument.MicrophoneVolume = instrument.DefaultMicrophoneVolume;
                        measurementCommand = false;
                    }
                }

                instrument.ResetSelectedProgramToFittedValues(measurementCommand);
            }
            // Remove the stored values since we have now restored to the original values
            if (instrument.Side == HearingInstrumentSide.Left)
            {
                smartAdjustments.Left = null;
            }
            else
            {
                smartAdjustments.Right = null;
            }
        }

        public void ApplyAdjustmentToInstrument(IHearingInstrument instrument, SmartAdjustments smartAdjustments, SmartAdjustmentDefinition adj)
        {
            if (instrument.State != HearingInstrumentState.Connected_HaveUserAccess)
            {
                return;
            }
            var program = instrument.SelectedProgram;

            var existingAdj =
                instrument.Side == HearingInstrumentSide.Left ? smartAdjustments.Left : smartAdjustments.Right;

            // The first adjustment on a side captures the instrument's current state into a
            // SmartAdjustmentUndo stored on smartAdjustments. Later adjustments leave it
            // untouched, so undo always returns to the state before the first one. Microphone and
            // device volume are captured only when adj changes them.
            if (existingAdj == null)
            {
                existingAdj = new SmartAdjustmentUndo();
                if (!float.IsNaN(adj.MicrophoneVolume))
                {
                    existingAdj.MicrophoneVolume = instrument.MicrophoneVolume;
                }

                if (!float.IsNaN(adj.StreamerVolume))
                {
                    existingAdj.DeviceVolume = instrument.DeviceVolume;
                }

                existingAdj.Gain = instrument.GainInfo;
                existingAdj.PNR = program.GetIndexOfCurrentFeatureValueForFeatureWithName("Pnr.Mode");
                existingAdj.WNR = program.GetIndexOfCurrentFeatureValueForFeatureWithName("WindNoiseReduction");
                existingAdj.SF = program.GetIndexOfCurrentFeatureValueForFeatureWithName("Speech.Focus");

                if (instrument.Side == HearingInstrumentSide.Left)
                {
                    smartAdjustments.Left = existingAdj;
                }
                else
                {
                    smartAdjustments.Right = existingAdj;
                }
            }

            var measurementCommand = false;
            if (!float.IsNaN(adj.MicrophoneVolume))
            {
                // The level starts from the default volume, not the current one: a negative value
                // scales it down to reach 1 at -12, and a positive value moves it toward 255,
                // reaching 255 at 6. Example with default 100: -12 gives (int)(1 + 100·0/12) = 1,
                // -6 gives (int)(1 + 100·6/12) = 51, and 5 gives (int)(155·5/6 + 100) = 229.
                var factor = adj.MicrophoneVolume / 6f;
                int v = instrument.DefaultMicrophoneVolume.CurrentVolume;
                if (factor < 0)
                {
                    v = (int)(1f + v * (12f + adj.MicrophoneVolume) / 12f);
                }
                else
                {
                    v = (int)((255 - v) * factor + v);
                }

                var newVol = new Volume((byte)v);
                // Only an actual change is written, and writing it sets the flag that suppresses
                // DoneSound.
                if (instrument.MicrophoneVolume != newVol)
                {
                    instrument.MicrophoneVolume = newVol;
                    measurementCommand = true;
                }
            }

            if (!float.IsNaN(adj.StreamerVolume))
            {
                // Streamer volume follows the same curve as the microphone, starting from the
                // default device volume.
                var factor = adj.StreamerVolume / 6f;
                int v = instrument.DefaultDeviceVolume.CurrentVolume;
                if (factor < 0)
                {
                    v = (int)(1f + v * (12f + adj.StreamerVolume) / 12f);
                }
                else
                {
                    v = (int)((255 - v) * factor + v);
                }

                var newVol = new Volume((byte)v);
                if (instrument.DeviceVolume != newVol)
                {
                    instrument.DeviceVolume = newVol;
                    measurementCommand = true;
                }
            }

            if (!float.IsNaN(adj.Bass) || !float.IsNaN(adj.Middle) || !float.IsNaN(adj.Treble))
            {
                // Tone values are stored at four units per step, so Bass 6 becomes 24 and Treble
                // -6 becomes -24. Middle is skipped when the instrument does not support it, and
                // bands the definition leaves as NaN keep their current values.
                var gainInfo = instrument.GainInfo;
                if (!float.IsNaN(adj.Bass))
                {
                    gainInfo.Bass = (int)(4f * adj.Bass);
                }

                if (!float.IsNaN(adj.Middle) && gainInfo.MiddleSupported)
                {
                    gainInfo.Middle = (int)(4f * adj.Middle);
                }

                if (!float.IsNaN(adj.Treble))
                {
                    gainInfo.Treble = (int)(4f * adj.Treble);
                }
         
                instrument.SetGainInfo(gainInfo, false);
            }

            // Features are set here by value name, whereas undo restores them by the index
            // captured in the snapshot.
            if (!string.IsNullOrEmpty(adj.NoiseReduction))
            {
                program.SetCurrentFeatureValueForFeatureWithName("Pnr.Mode", adj.NoiseReduction, false);
            }

            if (!string.IsNullOrEmpty(adj.WindNoiseReduction))
            {
                program.SetCurrentFeatureValueForFeatureWithName("WindNoiseReduction", adj.WindNoiseReduction, false);
            }

            if (!string.IsNullOrEmpty(adj.SpeechFocus))
            {
                program.SetCurrentFeatureValueForFeatureWithName("Speech.Focus", adj.SpeechFocus, false);
            }

            // DoneSound plays only when no volume was changed.
            if (!measurementCommand)
            {
                instrument.Melody = HearingInstrumentMelody.DoneSound;
            }
        }

        public void Disconnected()
        {
            // Only the non-mix-in cache is cleared on disconnect; the mix-in caches are cleared
            // when the current hearing system changes.
            programs.Clear();
        }

        public void OnManagerSystemShutdown()
        {
        }

        public void OnManagerSystemReady()
        {
        }
    }
}
