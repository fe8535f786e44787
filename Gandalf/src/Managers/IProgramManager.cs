using Gandalf.Favorites;
using CyveZo.App.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using MvvmCross.Commands;

namespace Gandalf.Managers
{
    /// <summary>
    /// Enumerator that represents what side(s) of the HI has a certain program selected
    /// 
    /// If a side is not connected it will not have any program selected.
    /// 
    /// Both is used when the HI has a mixin program selected and hence
    /// will have the same program for both sides.
    /// </summary>
    public enum ProgramSide
    {
        /// <summary>
        /// Both rather than Left and Right together, because a mixin program is the same program on
        /// both sides.
        /// </summary>
        Both,
        Left,
        Right
    }

    /// <summary>
    /// Determines program trigger source
    /// </summary>
    public enum ProgramTriggerSource
    {
        User,
        Location
    }

    /// <summary>
    /// Contract for reading and changing the hearing instrument's listening program; several
    /// queries take a ProgramIndex instead of a plain index because the plain index alone does not
    /// tell some programs apart.
    /// </summary>
    public interface IProgramManager
    {
        /// <summary>
        /// Returns all available programs, with processed information.
        /// </summary>
        List<ProgramInformation> GetProgramInfoList { get; }
        /// <summary>
        /// Index of the program available on the right side, read separately from the left because
        /// the two sides can differ.
        /// </summary>
        int AvailableIndexRight { get; }

        int AvailableIndexLeft { get;  }

        /// <summary>
        /// Returns true if at least one manual program is marked as mixin.
        /// </summary>
        bool IsMixIn { get; }

        /// <summary>
        /// Returns true if only one of the sides are active.
        /// </summary>
        bool IsOnlyOneSideInMixIn { get; }

        /// <summary>
        /// Returns if the given program information, is marked as a part of our favorited list
        /// </summary>
        bool IsFavorite(ProgramInformation pi);

        /// <summary>
        /// Per-program check, so callers pass the program information rather than relying on the
        /// current selection.
        /// </summary>
        bool IsTSGEnabled(ProgramInformation pi);

        /// <summary>
        /// Checks if the given side's hearing instrument is connected
        /// </summary>
        /// <param name="programSide">Side to check</param>
        /// <returns>True if the given side is connected. False is returned if the side is not connected or if the check is done for Both and only one side is connected</returns>
        bool IsConnected(ProgramSide programSide);

        /// <summary>
        /// Checks if the given pi or if no pi is given the current local selection is muted
        /// </summary>
        /// <param name="pi">Program information to check against</param>
        /// <param name="programSide">Side to check against</param>
        /// <returns>True if the given pi is mute. If no program is given, the local selected is used for the check</returns>
        bool IsMuted(ProgramInformation pi, ProgramSide programSide = ProgramSide.Both);

        /// <summary>
        /// Gets the name of the given program information.
        /// </summary>
        string GetProgramInformationName(ProgramInformation pi);

        /// <summary>
        /// Raised when the selected program changes.
        /// </summary>
        event EventHandler ProgramSelectionChanged;
        /// <summary>
        /// Sibling of ProgramSelectionChanged; its signature is a plain EventHandler, so any source
        /// detail is not carried by the event type.
        /// </summary>
        event EventHandler ProgramSelectionChangedWithSrc;
        /// <summary>
        /// Raised when AvailableProgramDefinitions is rebuilt from the fitting.
        /// </summary>
        event EventHandler AvailableProgramCollectionChanged;

        /// <summary>
        /// Collection which contains the list of programs currently available from the hearing aid fitting.
        /// </summary>
        ObservableCollection<ProgramInformation> AvailableProgramDefinitions { get; }

        /// <summary>
        /// Returns the program from the HI based on the program index.
        /// 
        /// Takes a programindex because all IOS16 programs returns the same index
        /// </summary>
        IProgram GetProgramFromHI(ProgramIndex programIndex);

        /// <summary>
        /// Returns true if the index is the currently selected
        /// 
        /// Only takes index because all IOS16 programs returns the same index
        /// </summary>

        bool IsIndexSelected(int newSelectedIndex);

        /// <summary>
        /// Returns the current selected program index from the hearing aid.
        /// </summary>
        ProgramIndex? GetCurrentSelectedProgramIndex();


        /// <summary>
        /// Returns the program information for the given index.
        /// </summary>
        ProgramInformation GetProgramInformationForIndex(int index);

        /// <summary>
        /// Returns the current selected program form the hearing aid.
        /// </summary>
        IProgram GetCurrentSelectedProgram();

        /// <summary>
        /// Indicates if the current selected programs is autoprograms.
        /// </summary>
        bool IsInAutoProgram { get; }

        /// <summary>
        /// Returns true if the left HI is autoprogram, while the right is manual
        /// </summary>
        bool IsHiInTwoDifferentPrograms();

        /// <summary>
        /// Per-program check, unlike IsInAutoProgram, which describes the current selection.
        /// </summary>
        bool IsAutoProgram(ProgramInformation pi);
        /// <summary>
        /// Left and right are exposed separately because the two sides may run different programs.
        /// </summary>
        ProgramInformation AvailableProgramInformationLeft { get; }
        ProgramInformation AvailableProgramInformationRight { get; }
        /// <summary>
        /// True when both sides are in auto programs but not the same one.
        /// </summary>
        bool IsInDifferentAutoPrograms { get; }

        /// <summary>
        /// Returns if one of the HIs is in autoprogram.
        /// 
        /// Source: Have received messaged that this should return true if one is not connected
        /// </summary>
        bool IsOneOfHIInAutoProgram();

        /// <summary>
        /// True while the current selection comes from a favorite; see HasHIChangedFromFavorite for
        /// a selection that has since drifted.
        /// </summary>
        bool IsInFavorite { get; }

        /// <summary>
        /// Programs name
        /// </summary>
        string ProgramName { get; }

        /// <summary>
        /// Gets the current environment ID of selected program.
        /// </summary>
        uint GetCurrentSelectedEnvironmentID();
        /// <summary>
        /// The favorite in use; with IsInFavorite false it should not be taken as the active
        /// selection.
        /// </summary>
        Favorite Favorite { get; }
        /// <summary>
        /// Connection state across the hearing instruments; use IsConnected for a single side.
        /// </summary>
        bool IsHIsConnected { get; }

        /// <summary>
        /// Returns true if one of the programs are not the same as the favorite
        /// Returns false if program from favorite == selected programs or it is not in a favorite
        /// </summary>
        bool HasHIChangedFromFavorite();


        /// <summary>
        /// Returns true if the right HI is in an auto program, while the left is NOT.
        /// </summary>
        bool IsHiRightOnlyAutoProgram();


        /// <summary>
        /// Returns true if the left HI is in an auto program, while the right is NOT.
        /// </summary>
        bool IsHiLeftOnlyAutoProgram();

        /// <summary>
        /// Returns true if a programchange is not ongoing
        /// </summary>
        bool CanSelectProgram { get; }

        /// <summary>
        /// Compare programs through these members rather than by reference, since one program can
        /// appear under several indices.
        /// </summary>
        bool IsProgramInformationSelected(ProgramInformation pi);
        bool IsManualProgram(ProgramInformation pi);
        bool IsProgramAutoProgram(ProgramInformation pi);
        bool IsStreamerProgram(ProgramInformation pi);
        /// <summary>
        /// CanSelectProgram is expected to be its opposite; a new selection while a change is
        /// ongoing would race the pending write.
        /// </summary>
        bool IsProgramChangeOngoing { get; }
        bool IsInManualProgram { get; }
        /// <summary>
        /// Two lookups: one from a program read from the HI, one from its ProgramIndex.
        /// </summary>
        ProgramInformation GetProgram(IProgram program);
        ProgramInformation GetProgram(ProgramIndex programindex);

        /// <summary>
        /// Changes the selected program to the ProgramIndex for the first program matching ProgramGroup
        /// </summary>
        void ChangeSelectedProgram(ProgramInformation programInformation, bool writeToHearingInstrument = true);

        /// <summary>
        /// Returns the name of the program found on programindex program
        /// </summary>
        string GetProgramName(ProgramIndex programindex);
        /// <summary>
        /// Commands the views bind to directly, so they live on the manager rather than on one view
        /// model.
        /// </summary>
        MvxCommand StartDraggingCommand { get; }
        MvxCommand<int> CommonCenterPagedItemChangedCommand { get; }
        MvxCommand<ProgramInformation> TopCollectionViewItemClickCommand { get; }
        /// <summary>
        /// Separate from TopCollectionViewItemClickCommand so a program change caused by user
        /// activity can be told apart from a tap on the top list.
        /// </summary>
        MvxCommand<ProgramInformation> UserActivityChangeProgramCommand { get; }

        /// <summary>
        /// Raised when a change starts, before ProgramSelectionChanged reports the result.
        /// </summary>
        event EventHandler ProgramChangeInitiated;
    }
}

namespace Gandalf.Managers.ProgramManager
{
    /// <summary>
    /// Side(s) that has reapplied a program
    /// May contain multiple sides
    /// 
    /// Should never be None. None indicated a configuration error
    /// </summary>
    [Flags]
    public enum SideDidProgramChange
    {
        /// <summary>
        /// Flags, so Left | Right (0x3) means both sides reapplied; None is only a sign of
        /// misconfiguration.
        /// </summary>
        None = 0x0,
        Left = 0x1,
        Right = 0x2
    }
}
