/*
 * Menu item contract exposing a single read-only ICommand.
 */
using System.Windows.Input;

namespace Gandalf
{
    public interface ICommandMenuItem
    {
        ICommand Command { get; }
    }
}
