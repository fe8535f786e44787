/*
 * Reports whether a call is in progress and raises property change notifications.
 */
using System.ComponentModel;

namespace Gandalf.Managers;

public interface ICallManager : INotifyPropertyChanged
{
    bool IsInCall { get; }
}
