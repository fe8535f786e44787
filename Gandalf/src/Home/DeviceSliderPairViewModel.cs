/*
 * Drives a pair of mute-able volume sliders for hearing devices. The top slider controls the right
 * device. The bottom slider controls the left device when split, or both devices when joined. Each
 * drag end or mute tap writes the new level or mute state through the base class's device setters,
 * updates the current home view model's card model and sends a tracking event with the program
 * context. The home view model is fetched again before each use and kept in a field, so every
 * access goes through IsHomeViewModelAvailable first. Program changes and streamer mix-in changes
 * recompute whether the home screen shows the device area.
 */
using System.Linq;
using Gandalf.Classes;
using Gandalf.Controls;
using Gandalf.Controls.Common;
using Gandalf.Enums;
using Gandalf.Localization;
using Gandalf.Managers.VolumeManager;
using Gandalf.Utils;
using Gandalf.ViewModels;
using Gandalf.ViewModels.Common;
using Gandalf.Home;
using CyveZo.App.Model;
using CyveZo.App.Tracking.Gandalf.Extensions;
using CyveZo.XPlatform.Common;

using GN.Fitting.DeviceStorage.Common;

namespace Gandalf.Home
{
    public class DeviceSliderPairViewModel : SliderPairViewModel
    {
        private static readonly CyveZo.App.Common.Logging.ILogger logger = CyveZo.App.Common.Logging.LogProvider.LogManager.GetLogger<DeviceSliderPairViewModel>();

        private readonly IHomeViewModelProvider _homeViewModelProvider;

        /// <summary>
        /// Slider values 0..1 map onto device bytes 1..255. The offset keeps the lowest slider
        /// position at 1 rather than 0, and the span of 254 covers the rest.
        /// </summary>
        private const int VolumeOffset = 1;
        private const int VolumeSpan = byte.MaxValue - VolumeOffset;

        /// <summary>
        /// Refreshed by every call to IsHomeViewModelAvailable and not cleared otherwise, so read
        /// it only right after that check returns true.
        /// </summary>
        private HomeViewModel _homeViewModel;

        public DeviceSliderPairViewModel(IVolumeManager volumeManager, IHomeViewModelProvider homeViewModelProvider) : base(volumeManager)
        {
            _homeViewModelProvider = homeViewModelProvider;

            // Both sliders get the same dark-theme icons, tints and track colours at construction.
            ApplyStyle(TopSlider);
            ApplyStyle(BottomSlider);
        }

        /// <summary>
        /// True only when the provider reports a home view model and returns a non-null one. As a
        /// side effect it overwrites _homeViewModel, which the card updates below depend on.
        /// </summary>
        bool IsHomeViewModelAvailable()
        {
            if (!_homeViewModelProvider.IsHomeViewModelAvailable())
                return false;

            _homeViewModel = _homeViewModelProvider.GetCurrentHomeViewModel();

            return _homeViewModel != null;
        }

        internal override bool IsVolumeSlider => false;

        internal override bool IsTSGSlider => false;

        private void ApplyStyle(MuteSliderViewModel slider)
        {
            slider.MutedIconHidden = false;
            slider.MutedIcon = new IconViewModel { IconName = "icon_mute_outlined_s" };
            slider.MutedTint = SharedThemeManager.DarkTheme.Element;

            slider.UnmutedIcon = new IconViewModel { IconName = "icon_mute_filled_s" };
            slider.UnmuteTint = SharedThemeManager.DarkTheme.SliderStreamer;

            ApplyStyle(slider.Slider);
        }

        private void ApplyStyle(SliderViewModel slider)
        {
            slider.BackgroundColor = SharedThemeManager.DarkTheme.SliderTrack;
            slider.DisabledColor = SharedThemeManager.DarkTheme.SliderTrack;
            slider.HighlightedColor = SharedThemeManager.DarkTheme.SliderStreamer;
            slider.ThumbColor = SharedThemeManager.DarkTheme.SliderStreamer;
            // Each slider starts at the middle of the track and is given a single default value of
            // 0.3.
            slider.Value = 0.5f;
            slider.DefaultValues = new[] { 0.3f };
        }

        /// <summary>
        /// The top slider always addresses the right device, so its mute goes to the right side
        /// only and is tracked as "Right".
        /// </summary>
        internal override void DoTopMuteUnMuteCommand(bool muted)
        {
            base.DoTopMuteUnMuteCommand(muted);

            // Sync with backend
            TopSlider.Muted = muted;
            SetDeviceMuteRight(muted);

            if (IsHomeViewModelAvailable())
                _homeViewModel.CardModel.VolumeAdjustedByUser();

            Tracker.MuteEvent().VolumeMuted("Right", muted,
                ProgramManager.GetCurrentSelectedEnvironmentID(),
                (int)ProgramManager.GetCurrentSelectedProgramIndex().Value,
                ProgramManager.IsInFavorite,
                ProgramManager.GetCurrentSelectedProgram().DeviceType.ToString(),
                "SmartPhone");
        }

        /// <summary>
        /// Maps a slider position to a device byte: 0 gives 1, 0.5 gives 1 + 127 = 128, and 1 gives
        /// 255. The cast truncates any fraction, so 0.3 gives 1 + 76.2, which becomes 77.
        /// </summary>
        private static byte ConvertFromFloatToVolume(float value) => (byte)(VolumeOffset + (value * VolumeSpan));

        internal override void DoTopSliderChanged(float value)
        {
            base.DoTopSliderChanged(value);

            // The old right volume is read before the new one is written, so the tracking event
            // can report the change from the old UI value to the new one.
            int volumeValueFrom = VolumeMapper.FromVolumeToUi(GetDeviceVolumeRight());
            SetDeviceVolumeRight(ConvertFromFloatToVolume(value));

            int toValue = VolumeMapper.FromSliderToUi(value);

            // Once the drag ends, the card model gets the final UI value. Cards are made visible
            // again after DoTopSliderChanging hid them.
            if (IsHomeViewModelAvailable())
            {
                _homeViewModel.CardModel.VolumeChangedByUser(new StringsIds(UITestIDs.VolumeChanged, toValue.ToString()), false, true);
                _homeViewModel.CardModel.VolumeAdjustedByUser();
                _homeViewModel.CardsVisible = true;
            }

            Tracker.VolumeEvent().VolumeChanged("Right",
                volumeValueFrom, toValue, ProgramManager.GetCurrentSelectedEnvironmentID(),
                (int)ProgramManager.GetCurrentSelectedProgramIndex().Value,
                ProgramManager.GetCurrentSelectedProgram().DeviceType.ToString(),
                ProgramManager.IsInFavorite,
                "SmartPhone");
        }

        /// <summary>
        /// Runs repeatedly while the top slider is dragged. It only updates the card text and hides
        /// the cards; the device is written in DoTopSliderChanged.
        /// </summary>
        internal override void DoTopSliderChanging(float value)
        {
            base.DoTopSliderChanging(value);

            if (IsHomeViewModelAvailable())
            {
                _homeViewModel.CardModel.VolumeChangingByUser(
                    new StringsIds(UITestIDs.VolumeChanging, VolumeMapper.FromSliderToUi(value).ToString()), false, true);

                _homeViewModel.CardsVisible = false;
            }
        }

        internal override void DoBottomMuteUnMuteCommand(bool muted)
        {
            base.DoBottomMuteUnMuteCommand(muted);

            // Sync with backend
            BottomSlider.Muted = muted;

            // When split, the bottom slider mutes only the left device. When joined, it mutes or
            // unmutes both devices, and the tracked channel follows the same choice.
            if (IsSplit)
            {
                SetDeviceMuteLeft(muted);
                Tracker.MuteEvent().VolumeMuted("Left", muted,
                 ProgramManager.GetCurrentSelectedEnvironmentID(),
                 (int)ProgramManager.GetCurrentSelectedProgramIndex().Value,
                 ProgramManager.IsInFavorite,
                 ProgramManager.GetCurrentSelectedProgram().DeviceType.ToString(),
                 "SmartPhone");
            }
            else
            {
                SetDeviceMuteBoth(muted);
                Tracker.MuteEvent().VolumeMuted("Both", muted,
                 ProgramManager.GetCurrentSelectedEnvironmentID(),
                 (int)ProgramManager.GetCurrentSelectedProgramIndex().Value,
                 ProgramManager.IsInFavorite,
                 ProgramManager.GetCurrentSelectedProgram().DeviceType.ToString(),
                 "SmartPhone");
            }

            if (IsHomeViewModelAvailable())
                _homeViewModel.CardModel.VolumeAdjustedByUser();
        }

        internal override void DoBottomSliderChanging(float value)
        {
            base.DoBottomSliderChanging(value);

            // In a BiCros setup the top slider copies the bottom one while dragging, so both show
            // the same position.
            if (IsBinauralBiCrosSetup)
                TopSlider.Slider.Value = value;

            if (IsHomeViewModelAvailable())
            {
                _homeViewModel.CardModel.VolumeChangingByUser(new StringsIds(UITestIDs.VolumeChanging,
                    VolumeMapper.FromSliderToUi(value).ToString()), IsSplit, false);
                _homeViewModel.CardsVisible = false;
            }
        }

        internal override void DoBottomSliderChanged(float value)
        {
            base.DoBottomSliderChanged(value);

            int toValue = VolumeMapper.FromSliderToUi(value);
            var channel = "Both";

            // Three cases. Split BiCros writes both devices and keeps channel "Both". Split
            // otherwise writes only the left device under "Left". Joined writes both devices. Each
            // case reads the old volume before writing.
            if (IsSplit)
            {
                int volumeValueFrom = 0;

                if (IsBinauralBiCrosSetup)
                {
                    // The old value comes from the right device when the left instrument lists
                    // VolumeLeft, and from the left device otherwise. The write goes to both
                    // devices either way.
                    if (HearingSystem.Left.SupportedHIFeatures.Contains(SupportedFeatures.VolumeLeft))
                    {
                        volumeValueFrom = VolumeMapper.FromVolumeToUi(GetDeviceVolumeRight());
                        SetDeviceVolumeBoth(ConvertFromFloatToVolume(value));
                    }
                    else
                    {
                        volumeValueFrom = VolumeMapper.FromVolumeToUi(GetDeviceVolumeLeft());
                        SetDeviceVolumeBoth(ConvertFromFloatToVolume(value));
                    }
                }
                else
                {
                    channel = "Left";
                    volumeValueFrom = VolumeMapper.FromVolumeToUi(GetDeviceVolumeLeft());
                    SetDeviceVolumeLeft(ConvertFromFloatToVolume(value));
                }

                Tracker.VolumeEvent().VolumeChanged(channel,
                    volumeValueFrom, toValue, ProgramManager.GetCurrentSelectedEnvironmentID(),
                    (int)ProgramManager.GetCurrentSelectedProgramIndex().Value,
                    ProgramManager.GetCurrentSelectedProgram().DeviceType.ToString(),
                    ProgramManager.IsInFavorite,
                    "SmartPhone");
            }
            else
            {
                // When joined, the left device's old volume stands for both sides in the tracking
                // event.
                int volumeValueFrom = VolumeMapper.FromVolumeToUi(GetDeviceVolumeLeft());
                SetDeviceVolumeBoth(ConvertFromFloatToVolume(value));

                Tracker.VolumeEvent().VolumeChanged(channel,
                    volumeValueFrom, toValue, ProgramManager.GetCurrentSelectedEnvironmentID(),
                    (int)ProgramManager.GetCurrentSelectedProgramIndex().Value,
                    ProgramManager.GetCurrentSelectedProgram().DeviceType.ToString(),
                    ProgramManager.IsInFavorite,
                    "SmartPhone");
            }

            if (IsHomeViewModelAvailable())
            {
                _homeViewModel.CardModel.VolumeChangedByUser(new StringsIds(UITestIDs.VolumeChanged, toValue.ToString()), IsSplit, false);
                _homeViewModel.CardModel.VolumeAdjustedByUser();
                _homeViewModel.CardsVisible = true;
            }
        }

        internal override void DoCollapseSplitCommand()
        {
            // Bindings are told about IsSplit before any device write, and tracking reports the
            // same value at the end.
            RaisePropertyChanged(() => IsSplit);

            if (!IsSplit)
            {
                // On joining, if either slider was unmuted, the bottom slider's position is sent
                // to both devices and both sliders show unmuted. If both were muted, no volume is
                // sent and both stay muted.
                if (!TopSlider.Muted || !BottomSlider.Muted)
                {
                    SetDeviceVolumeBoth(ConvertFromFloatToVolume(BottomSlider.Slider.Value));
                    TopSlider.Muted = BottomSlider.Muted = false;
                }

                if (IsHomeViewModelAvailable())
                    _homeViewModel.CardModel.VolumeAdjustedByUser();
            }

            Tracker.VolumeEvent().Split(IsSplit,
                ProgramManager.GetCurrentSelectedEnvironmentID(),
                (int)ProgramManager.GetCurrentSelectedProgramIndex().Value,
                ProgramManager.GetCurrentSelectedProgram().DeviceType.ToString(),
                ProgramManager.IsInFavorite, "SmartPhone");
        }

        internal override void ProgramSelectionChanged(object source, System.EventArgs args)
        {
            base.ProgramSelectionChanged(source, args);
            ReflectDeviceVisibility();
        }

        internal override void MixInStateChanged(IHearingInstrument instrument)
        {
            base.MixInStateChanged(instrument);
            ReflectDeviceVisibility();
            // After a mix-in change, visibility is recomputed first, then the base class's
            // AdjustVolumes(true) runs.
            AdjustVolumes(true);
        }

        private void ReflectDeviceVisibility()
        {
            if (!IsHomeViewModelAvailable()) return;

            // The device area shows when the hearing system reports it visible, or else when a
            // fully connected system has at least one instrument with a streamer mixed in.
            _homeViewModel.DeviceVisible = HearingSystem.GetDeviceVisibility(true)
                                        || AreAnyIntrumentsInStreamerMixIn();
        }

        private bool AreAnyIntrumentsInStreamerMixIn()
        {
            // The connection check comes first, so instruments are only scanned on a fully
            // connected system.
            return HearingSystem.HearingSystemFullyConnected()
                   && HearingSystem.Instruments.Where(x => x.HasStreamerMixedIn).Any();
        }
    }
}
