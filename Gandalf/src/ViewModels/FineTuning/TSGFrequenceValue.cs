/*
 * A plain property bag that pairs a value key and value string with a float position and a side.
 * It raises no change notifications, so bound views do not see later changes to its properties.
 */
using MvvmCross;
using MvvmCross.ViewModels;
using MvvmCross.Commands;
using Gandalf.Classes;
using Gandalf.Managers;
using Gandalf.Attributes;
using Gandalf.Enums;
using Newtonsoft.Json;
using CyveZo.App.Model;
using Gandalf.Services;
using CyveZo.App.Tracking;
using Mvx = MvvmCross.Mvx;
using CyveZo.App.Tracking.Gandalf.Extensions;

namespace Gandalf.ViewModels.FineTuning
{
    public class TSGFrequenceValue
    {
        public string ValueKey { get; set; }
        public string Value { get; set; }
        public float Position { get; set; }
        public TSGFrequenceSide Side { get; set; }
    }

}
