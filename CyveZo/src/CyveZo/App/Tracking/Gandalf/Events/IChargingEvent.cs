/*
 * Contract for reporting a battery charging change on one Side, with its level and ChargingStatus.
 */
using CyveZo.App.Tracking.Events;
using Tracking.Gandalf;

namespace CyveZo.App.Tracking.Gandalf.Events;

public interface IChargingEvent : ITrackingEvent
{
	void BatteryChargingChanged(Side side, int level, ChargingStatus chargingStatus);
}
