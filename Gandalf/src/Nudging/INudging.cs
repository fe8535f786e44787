/*
 * Declares the nudge enums (levels, arrow and layout directions, tip groups and types, numbered
 * items) and two contracts: a per-view nudge that sets, handles and counts its message, and a
 * manager that tracks, shows, counts and resets nudges and raises state events.
 */
using CyveZo.App.Model;
using Gandalf.Managers.StartupManager.Rules;
using MvvmCross.Commands;
using System;
using System.Collections.ObjectModel;

namespace Gandalf.Nudging
{
    public enum NudgingLevel
    {
        /// <summary>
        /// NoNudgingLevel is -1 so the real levels run upward from 0 by one, and a level comparison
        /// such as level &gt;= LearnMoreLevel leaves it out.
        /// </summary>
        NoNudgingLevel = -1,
        NewToHearingLevel = 0,
        LearnMoreLevel = 1,
        ExpertLevel = 2
    }

    public enum NudgeArrowDirection
    {
        Up,
        Down,
        Left,
        Right,
        LeftAndRight,
        NoArrow
    }

    public enum NudgeDirection
    {
        Vertical,
        Horizontical
    }

    public enum GuidingTipGroup
    {
        Program,
        QuickButtons,
        SoundEnhancer,
        MyMenu,
        GeneralHIInfo
    }

    public enum NudgeItem
    {
        /// <summary>
        /// NoItem is 0 and every real item lies in 9901 to 9920, so a default-initialized value
        /// never matches a real item.
        /// </summary>
        NoItem = 0,
        AllAroundProgram = 9901,
        RestaurantProgram = 9902,
        OutdoorProgram = 9903,
        MusicProgram = 9904,
        TopCaroussel = 9905,
        QuickButtonsAll = 9906,
        QuickButtonNoiseFilter = 9907,
        QuickButtonSpeechClarity = 9908,
        QuickButtonHearEveryone = 9909,
        QuickButtonNoiseFilterWind = 9910,
        QuickButtonTrebleAndBass = 9911,
        QuickButtonSpeechFocus = 9912,
        ProgramOverViewThumb = 9913,
        SoundEnhancer = 9914,
        Cards = 9915,
        AssistAndRemoteTab = 9916,
        Mixin = 9917,
        NonRechargeableBatteryPresent = 9918,
        RechargeableBatteryPresent = 9919,
        UltraFocusProgram = 9920,
    }

    public enum TipType
    {
        NoTip,
        MotivationalTip,
        FunctionalTip
    }

    public interface INudge
    {
        NudgeInformation NudgeMessage { get; set; }
        void InitNudging();
        void SetNudgeMessage();
        void NudginghandleGotIt(NudgeInformation nudgemessage);
        void NudginghandleNoThanks();
        /// <summary>
        /// Takes the item as a plain int, while the manager's IncrementUseCount takes NudgeItem;
        /// casting QuickButtonsAll, for example, gives 9906.
        /// </summary>
        void IncrementNudgeUsecount(int nudgeItem);
    }

    public interface INudgingManager
    {
        void ShowFromArchiveNudgeItem(NudgeInformation item, bool value);
        void MarkNudgeItemAsShown(NudgeInformation item);
        void ReloadItems();
        void SetSkippedStatusOnMotivationalNudges(NudgingLevel nudginglevel);
        void IncrementUseCount(NudgeItem nudgeItem);
        void NudgingDoneSetTab(int tab);
        double GetElapsedTimeFromLastNudge();
        NudgeInformation GetNudgingMessage(NudgingLevel level);

        event EventHandler NudgeResetCompleted;
        event EventHandler NudgingStateChanged;
        event EventHandler<int> NudgingDoneChanged;
        ObservableCollection<NudgeInformation> NudgeFunctionalInfo { get; }
        ObservableCollection<NudgeInformation> NudgeMotivationallInfo { get; }
        public bool AnyConnectedHearingInstruments { get; }
        bool NudgingEnabled { get; set; }
    }
}
