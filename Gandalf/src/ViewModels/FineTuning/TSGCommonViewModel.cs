/*
 * Base class that holds lookup tables shared by the fine-tuning view models. The tables map
 * instrument feature value names to localized title keys.
 */
using System.Collections.Generic;
using Gandalf.Classes;
using Gandalf.Controls;
using MvvmCross.ViewModels;

namespace Gandalf.ViewModels.FineTuning
{
    public class TSGCommonViewModel : MvxViewModel
    {
        /// <summary>
        /// Used by TSGAmplitudeViewModel.Create for button titles and by its SelectedButton for the
        /// owner's value label. The keys must match ValueToAmplitude.
        /// </summary>
        public static readonly Dictionary<string, StringsIds> AmplitudeModulationValueToTitle = new Dictionary<string, StringsIds>
{
{"Off",     new StringsIds("TsgWhiteNoiseVariationsNone")},
{"Mild",    new StringsIds("TsgWhiteNoiseVariationsSlight")},
{"Moderate",new StringsIds("TsgWhiteNoiseVariationsMedium")},
{"Strong",  new StringsIds("TsgWhiteNoiseVariationsStrong")}
};

        /// <summary>
        /// Keys must match the case labels in TSGNaturalSoundsViewModel.NatucyveZoFromValue, or
        /// the animation lookup returns null.
        /// </summary>
        public static readonly Dictionary<string, StringsIds> NatucyveZosUnifiedValueToTitle = new Dictionary<string, StringsIds>
{
{"Brook",               new StringsIds("TsgNatucyveZosWaterCreek")},
{"Ocean surf",          new StringsIds("TsgNatucyveZosBeachSurf")},
{"Ocean waves",         new StringsIds("TsgNatucyveZosOcean")},
{"Idyllic beach",       new StringsIds("TsgNatucyveZosCalmingWaves")},
{"Beach waves on rock", new StringsIds("TsgNatucyveZosBreakingWaves")},
{"Ocean waves on shore",new StringsIds("TsgNatucyveZosShoreline")}
};

        /// <summary>
        /// Has no instance state; the class exists only to share these static tables.
        /// </summary>
        public TSGCommonViewModel()
        {

        }
    }
}
