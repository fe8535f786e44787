/*
 * Declares a three-way Ignore, Later or Now result and a contract that raises ChangeProgram and
 * asynchronously registers one program change or a whole updated program list, each giving a
 * boolean result.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Gandalf.Managers.AIAssistantManager
{
    public enum CanExecuteResult
    {
        Ignore,
        Later,
        Now,
    }

    public interface IAIAssistantManagerPrograms
    {
        event EventHandler<ChangeProgramEventArgs> ChangeProgram;
        Task<bool> RegisterProgramChanged(ProgramInformation programInformation);
        Task<bool> RegisterProgramsUpdated(IList<ProgramInformation> programInformations);
    }
}
