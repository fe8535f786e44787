/*
 * Contract for reporting whether pairing an accessory of a given AccessoryType with the phone
 * succeeded.
 */
using CyveZo.App.Accessory.Enums;
using CyveZo.App.Tracking.Events;
using Tracking.Gandalf.Enums;

namespace Tracking.Gandalf.Events;

public interface IAccessoryPhonePairingEvent : ITrackingEvent
{
	void AccessoryPhonePairingResult(AccessoryType type, AccessoryPairingState state);
}
