/*
 * Helpers that decide whether the two hearing instruments differ in program, mix-in state or TSG
 * setting, and whether a connected streaming device should be shown for the current programs. The
 * difference check reads the current hearing system from the IoC container. Device visibility asks
 * each connected instrument separately and combines the answers with OR.
 */
using CyveZo.App.Model;

namespace Gandalf.Home;

internal static class IProgramExtensions
{
    /// <summary>
    /// True only when the program has a device and the instrument reports MixedOut.
    /// </summary>
    public static bool HasDeviceMixIn(this IProgram program, IHearingInstrument hi) =>
        program.HasDevice && hi.MixInState == HIMixInState.MixedOut;

    internal static bool IsInTwoDifferentProgramsOrMixIns(
        this Managers.IProgramManager programManager,
        bool deviceSlider, 
        bool tsgCheck = true)
    {
        // In device-slider mode with both sides connected and on the same program, differing
        // mix-in states count as "different". When tsgCheck is set, differing TSG flags on the
        // selected programs also count. Any other case falls back to the plain program comparison.
        if (deviceSlider)
        {
            var hearingSystem = MvvmCross.Mvx.IoCProvider.GetSingleton<IHearingModel>().CurrentHearingSystem;
            if (hearingSystem.Configuration == HearingSystemConfiguration.Both && 
                programManager.IsConnected(Managers.ProgramSide.Both) && 
                !programManager.IsHiInTwoDifferentPrograms())
            {
                return hearingSystem.Left.MixInState != hearingSystem.Right.MixInState || 
                       (tsgCheck && hearingSystem.Left.SelectedProgram.TSGEnabled != hearingSystem.Right.SelectedProgram.TSGEnabled);
            }
        }

        return programManager.IsHiInTwoDifferentPrograms();
    }

    public static bool GetDeviceVisibility(this IHearingSystem hearingModel, bool forMixedIn)
    {
        // With exactly two connected instruments, the device is shown if either side has one to
        // show. Otherwise only the instrument with the best available state is asked.
        if (hearingModel.GetConnectedHearingInstruments().Count == 2)
        {
            var left = hearingModel.Left;
            var right = hearingModel.Right;
            return HiHasDeviceToShow(left, forMixedIn) ||
                   HiHasDeviceToShow(right, forMixedIn);
        }

        return HiHasDeviceToShow(hearingModel.GetHearingInstrumentWithBestAvailableState(), forMixedIn);
    }

    private static bool HiHasDeviceToShow(IHearingInstrument hi, bool forMixedIn)
    {
        var selectedProgram = hi.SelectedProgram;
        // forMixedIn picks the plain HasDevice flag; otherwise HasDeviceMixIn also requires the
        // MixedOut state.
        var showDevice = forMixedIn 
            ? selectedProgram.HasDevice 
            : selectedProgram.HasDeviceMixIn(hi);
        // An instrument in the UnKnown state never shows a device. A mixed-in streamer shows even
        // when the program's DeviceType is None.
        return hi.State != HearingInstrumentState.UnKnown &&
               ((selectedProgram.DeviceType != AudioDeviceType.None && showDevice) || hi.HasStreamerMixedIn);
    }
}
