/*
 * Switch setting that mirrors a hearing instrument's change-program tap feature flag: the
 * constructor copies the flag into SwitchValue, and WriteSwitchValue writes a new value directly
 * to the instrument.
 */
using System;
using System.Threading.Tasks;
using Gandalf.Classes;
using Gandalf.ViewModels.SettingsItem;
using CyveZo.App.Model;
using Resources;

namespace Gandalf.TapControl.Page.Settings
{
    public class ChangeProgramSettings : ISwitchSettings, IHeaderSettingsItem
    {
        private readonly IHearingInstrument _hearingInstrument;

        public StringsIds HeaderText { get; } =
            new StringsIds("SiriChangeProgramTitle");

        public StringsIds DescriptionText { get; } =
            new StringsIds("TapControlProgramTxt");

        public ChangeProgramSettings(IHearingInstrument hearingInstrument)
        {
            _hearingInstrument = hearingInstrument ?? throw new ArgumentNullException(nameof(hearingInstrument));
            // Read once at construction; later changes to the instrument's flag are not copied
            // back here.
            SwitchValue = hearingInstrument.ChangeProgramTapFeatureEnabled;
        }

        public bool SwitchValue { get; set; }
        public bool IsToggleSetting => false;

        public Task<bool> WriteSwitchValue(bool value)
        {
            _hearingInstrument.ChangeProgramTapFeatureEnabled = value;
            // The property assignment is the whole write, so the result is always true; a throwing
            // setter surfaces as an exception, not false.
            return Task.FromResult(true);
        }
    }
}
