using System;

namespace Gandalf.ViewModels
{
    /// <summary>
    /// What the program overview must refresh.
    /// </summary>
    [Flags]
    public enum DirtyFlag
    {
        None = 0,
        Full = 1 << 0,
        SelectedProgram = 1 << 1,
        ResetCanExecuteChanged = 1 << 2,
    }
}
