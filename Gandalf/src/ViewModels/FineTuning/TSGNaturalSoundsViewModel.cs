/*
 * Creates one natural-sound button, shown in a three-column grid, for each entry in the embedded
 * "tsgfeatures.json" resource. A click runs inside the owner's DelayHearingUpdates batch: it
 * selects only the matching button, sets the owner's Noise animation from the value, and clears
 * every amplitude button of the owner. By default it also writes the value to each instrument
 * whose current natural-sound value differs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Gandalf.Classes;
using System.IO;
using System.Reflection;
using Gandalf.Enums;
using CyveZo.App.Model;
using Newtonsoft.Json;
using CyveZo.App.Tracking;
using MvvmCross;
using Gandalf.ViewModels.FineTuning.DAO;
using System.Linq;
using CyveZo.App.Tracking.Gandalf.Extensions;
using MvvmCross.ViewModels;
using Gandalf.Services;


namespace Gandalf.ViewModels.FineTuning
{
    public class TSGNaturalSoundsViewModel : MvxViewModel
    {
        private readonly ITracker _tracker;
        TSGViewModel owner;

        int columnCount;
        public int ColumnCount
        {
            get { return columnCount; }
            set
            {
                SetProperty(ref columnCount, value);
            }
        }

        ObservableCollection<TSGButtonViewModel> buttons;
        public ObservableCollection<TSGButtonViewModel> Buttons
        {
            get { return buttons; }
            set
            {
                SetProperty(ref buttons, value);
            }
        }

        /// <summary>
        /// Propagates to each button only when the value changes. It depends on Buttons having been
        /// filled in the constructor.
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (SetProperty(ref enabled, value))
                {
                    foreach (var button in this.buttons)
                    {
                        button.Enabled = value;
                    }
                }
            }
        }

        bool enabled = true;

        /// <summary>
        /// Construction throws if the JSON resource is missing, because LoadFeatures is called
        /// here. The tracker is stored last and is only used inside click commands.
        /// </summary>
        public TSGNaturalSoundsViewModel(TSGViewModel owner, ITracker tracker)
        {
            this.owner = owner;

            ColumnCount = 3;
            Buttons = new ObservableCollection<TSGButtonViewModel>();
           

             var items = LoadFeatures();

            foreach (var itemslot in items)
            {
                Buttons.Add(CreateNaturalSoundButton(new StringsIds(itemslot.TitleKey), itemslot.Background, itemslot.Value, itemslot.IconName));
            }

            _tracker = tracker;
        }



        /// <summary>
        /// Static, so every instance of this view model hands out the same animation object for a
        /// given sound.
        /// </summary>
        private static readonly TSGNatureAnimation WaterCreekAnimation = new WaterCreekAnimation();
        private static readonly TSGNatureAnimation BeachSurfAnimation = new BeachSurfAnimation();
        private static readonly TSGNatureAnimation OceanAnimation = new OceanAnimation();
        private static readonly TSGNatureAnimation CalmingWavesAnimation = new CalmingWavesAnimation();
        private static readonly TSGNatureAnimation BreakingWavesAnimation = new BreakingWavesAnimation();
        private static readonly TSGNatureAnimation ShorelineAnimation = new ShorelineAnimation();

        /// <summary>
        /// Reloads and deserializes the resource on every call, and returns null when no entry has
        /// that value.
        /// </summary>
        public static TSGFeatureDAO FindFeatureForValue(string featureValue)
        {
            return LoadFeatures().FirstOrDefault((e) => { return e.Value == featureValue; });
        }
        /// <summary>
        /// Reads the whole embedded resource as text and deserializes it into a list of feature
        /// entries each time it is called; nothing is cached.
        /// </summary>
        public static List<TSGFeatureDAO> LoadFeatures()
        {
            var stream = typeof(TSGNaturalSoundsViewModel).GetTypeInfo().Assembly.GetManifestResourceStream("Gandalf.Resources.tsgfeatures.json");

            if (stream != null)
            {
                var content = new StreamReader(stream).ReadToEnd();
                return JsonConvert.DeserializeObject<List<TSGFeatureDAO>>(content);
            }
            else
            {
                throw new Exception($"Could not load Resources.tsgfeatures.json from the Assembly");
            }
        }

        /// <summary>
        /// Any other value, such as "Off", returns null, and SelectedButton stores that null in the
        /// owner's Noise animation.
        /// </summary>
        internal TSGNatureAnimation NatucyveZoFromValue(string value)
        {
            switch (value)
            {
                case "Brook":
                    return WaterCreekAnimation;
                case "Ocean surf":
                    return BeachSurfAnimation;
                case "Ocean waves":
                    return OceanAnimation;
                case "Idyllic beach":
                    return CalmingWavesAnimation;
                case "Beach waves on rock":
                    return BreakingWavesAnimation;
                case "Ocean waves on shore":
                    return ShorelineAnimation;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Does nothing while Enabled is false. Unlike the amplitude path, clicking the
        /// already-selected sound again still reassigns the animation and clears the amplitude
        /// buttons.
        /// </summary>
        internal void SelectedButton(string value, bool writeToHi = true)
        {
            if (this.Enabled)
            {
                var model = Mvx.IoCProvider.GetSingleton<IHearingModel>();

                owner.Owner.DelayHearingUpdates(() =>
                {
                    foreach (var natucyveZoButton in this.Buttons)
                    {
                        // An unknown value leaves every natural-sound button deselected.
                        natucyveZoButton.Selected = (natucyveZoButton.Value == value);
                    }

                    owner.Noise.NatureAnimation = NatucyveZoFromValue(value);

                    foreach (var amplitudeButton in owner.Amplitude.Buttons)
                    {
                        amplitudeButton.Selected = false;
                    }

                    if (writeToHi)
                    {
                        foreach (var hi in model.CurrentHearingSystem.Instruments)
                        {
                            var currentValue = hi.SelectedProgram.GetCurrentFeatureValueNameForFeatureWithName("Tsg.NaturalSound.Unified");

                            // Instruments that already hold this value are skipped. For example,
                            // with "Brook" on the left instrument and "Ocean surf" on the right,
                            // clicking "Brook" writes only to the right one.
                            if (currentValue != value)
                            {
                                hi.SelectedProgram.SetCurrentFeatureValueForFeatureWithName("Tsg.NaturalSound.Unified", value, true);
                            }                            
                        }
                    }
                });
            }
        }

        /// <summary>
        /// The click selects with instrument writes enabled, then reports the value to the tracker.
        /// The report uses the current program index, cast to uint, and the environment id read at
        /// click time.
        /// </summary>
        TSGButtonViewModel CreateNaturalSoundButton(StringsIds title, string dropimage, string unifiedValue, string iconName)
        {
            var programManager = Mvx.IoCProvider.GetSingleton<IProgramManager>();
            return new TSGButtonViewModel
            {
                Title = title,
                DisabledColor = SharedThemeManager.DarkTheme.DividerSubtle,
                NormalColor = SharedThemeManager.DarkTheme.Brand,
                Enabled = enabled,
                Selected = false,
                Value = unifiedValue,
                IconName = iconName,
                Click = new MvvmCross.Commands.MvxCommand(() =>
                {
                    SelectedButton(unifiedValue, true);
                    _tracker.TSGEvent().SetNatucyveZo((uint)programManager.GetCurrentSelectedProgramIndex().Value, programManager.GetCurrentSelectedEnvironmentID(), unifiedValue);
                })
            };
        }
    }
}
