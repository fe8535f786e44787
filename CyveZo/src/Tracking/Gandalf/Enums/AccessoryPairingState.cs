/*
 * Success or failure result, shared by the accessory pairing and firmware update events.
 */
namespace Tracking.Gandalf.Enums;

public enum AccessoryPairingState
{
	Succeeded,
	Failed
}
