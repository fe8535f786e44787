/*
 * Android call manager whose IsInCall always reports false.
 */
using CyveZo.App.Common;
using Gandalf.Managers;

namespace Gandalf.Droid.Platform.Call;

public class DroidCallManager : NotifyPropertyChangedBase, ICallManager
{
    public bool IsInCall => false;
}
