/*
 * Contract for reporting the result of magic pairing for an AccessoryType as Succeeded or Failed.
 */
using CyveZo.App.Accessory.Enums;
using CyveZo.App.Tracking.Events;
using Tracking.Gandalf.Enums;

namespace Tracking.Gandalf.Events;

public interface IAccessoryMagicPairing : ITrackingEvent
{
	void AccessoryMagicPairingResult(AccessoryType type, AccessoryPairingState state);
}
