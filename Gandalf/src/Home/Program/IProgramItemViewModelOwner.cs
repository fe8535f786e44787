/*
 * Lets a program item view model tell its owner when it was selected or moved.
 */
namespace Gandalf.Home.Program;

public interface IProgramItemViewModelOwner
{
    void WasSelected(ProgramItemViewModel programItem);

    void DoMove(ProgramItemViewModel programItem);
}
