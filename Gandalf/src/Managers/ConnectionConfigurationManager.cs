/*
 * Exposes four persisted connection settings as bindable view-model properties that also serve as
 * the connection manager's configuration. The constructor copies each value from the persistence
 * manager once, and each setter writes the new value back only when it actually changes. Two small
 * event-argument types carrying a program trigger source and a write flag are defined alongside
 * it.
 */
using System;
using MvvmCross.ViewModels;
using Persistence;
using Gandalf.Extensions;

namespace Gandalf.Managers
{
  public class ConnectionConfigurationManager : MvxViewModel, CyveZo.App.Model.IConnectionManagerConfiguration
  {
    private IPersistenceManager persistenceManager;

    private bool disconnectWhenGoingToBackground;
    private bool bleConnectionEnabled;
    private bool useScanForDiscovery;
    private bool usePairedDevicesForDiscovery;

    /// <summary>
    /// Values are cached here, so changes made directly through the persistence manager afterwards
    /// are not reflected in these properties.
    /// </summary>
    public ConnectionConfigurationManager(IPersistenceManager persistenceManager)
    {
      this.persistenceManager = persistenceManager;
      this.disconnectWhenGoingToBackground = persistenceManager.DisconnectWhenGoingToBackground();
      this.bleConnectionEnabled = persistenceManager.BLEConnectionEnabled();
      this.useScanForDiscovery = persistenceManager.UseScanForDiscovery();
      this.usePairedDevicesForDiscovery = persistenceManager.UsePairedDevicesForDiscovery();
    }

    public bool DisconnectWhenGoingToBackground
    {
      get
      {
        return disconnectWhenGoingToBackground;
      }
      set
      {
        // SetProperty returns true only when the value differs, so persistence is written, and
        // PropertyChanged raised, only on a real change.
        if (SetProperty(ref disconnectWhenGoingToBackground, value))
        {
          persistenceManager.DisconnectWhenGoingToBackground(value);
        }
      }
    }

    public bool BLEConnectionEnabled
    {
      get
      {
        return bleConnectionEnabled;
      }
      set
      {
        if (SetProperty(ref bleConnectionEnabled, value))
        {
          persistenceManager.BLEConnectionEnabled(value);
        }
      }
    }

    public bool UseScanForDiscovery
    {
      get
      {
        return useScanForDiscovery;
      }
      set
      {
        if (SetProperty(ref useScanForDiscovery, value))
        {
          persistenceManager.UseScanForDiscovery(value);
        }
      }
    }

    public bool UsePairedDevicesForDiscovery
    {
      get
      {
        return usePairedDevicesForDiscovery;
      }
      set
      {
        if (SetProperty(ref usePairedDevicesForDiscovery, value))
        {
          persistenceManager.UsePairedDevicesForDiscovery(value);
        }
      }
    }
  }

  /// <summary>
  /// Immutable argument carrying the ProgramTriggerSource value given at construction.
  /// </summary>
  public class ProgramTriggerSourceEventArgs : EventArgs
  {
    public ProgramTriggerSource ProgramTriggerSource { get; }

    public ProgramTriggerSourceEventArgs(ProgramTriggerSource programTriggerSource)
    {
      ProgramTriggerSource = programTriggerSource;
    }
  }

  /// <summary>
  /// Immutable argument carrying a single flag, set at construction, stating whether to write to
  /// the hearing instrument.
  /// </summary>
  public class WriteToHearingInstrumentEventArgs : EventArgs
  {
    public bool WriteToHearingInstrument { get; }

    public WriteToHearingInstrumentEventArgs(bool write)
    {
      WriteToHearingInstrument = write;
    }
  }
}
