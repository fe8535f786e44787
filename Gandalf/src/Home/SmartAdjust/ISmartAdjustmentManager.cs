/*
 * Looks up smart adjustments by index and an optional environment, applies or undoes them on a
 * hearing instrument, raises property changes and is told about disconnection.
 */
using System.ComponentModel;
using CyveZo.App.Model;

namespace Gandalf.Home.SmartAdjust;

public interface ISmartAdjustmentManager : INotifyPropertyChanged
{
    SmartAdjustments GetAdjustmentFromEnvironment(int index, int environment = -1);
    void ApplyUndoAdjustmentToInstrument(IHearingInstrument instrument, SmartAdjustments smartAdjustments, SmartAdjustmentDefinition adj);

    void ApplyAdjustmentToInstrument(IHearingInstrument instrument, SmartAdjustments smartAdjustments, SmartAdjustmentDefinition adj);

    void Disconnected();
}
