/*
 * Contract for reporting whether an accessory firmware update succeeded for an AccessoryType,
 * reusing the pairing result enum.
 */
using CyveZo.App.Accessory.Enums;
using CyveZo.App.Tracking.Events;
using Tracking.Gandalf.Enums;

namespace Tracking.Gandalf.Events;

public interface IAccessoryFirmwareUpdateEvent : ITrackingEvent
{
	void AccessoryFirmwareUpdateResult(AccessoryType type, AccessoryPairingState state);
}
