/*
 * Charging start or stop, passed to IChargingEvent.BatteryChargingChanged with the side and the
 * level.
 */
namespace CyveZo.App.Tracking.Gandalf.Events;

public enum ChargingStatus
{
	ChargingStarted,
	ChargingStopped
}
