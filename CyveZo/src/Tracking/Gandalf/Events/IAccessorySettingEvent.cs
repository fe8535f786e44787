/*
 * Contract for reporting accessory settings, each tagged with its AccessoryType: three on/off
 * switches and one integer sound delay. AccessorySettingEvent implements it.
 */
using CyveZo.App.Accessory.Enums;
using CyveZo.App.Tracking.Events;

namespace Tracking.Gandalf.Events;

public interface IAccessorySettingEvent : ITrackingEvent
{
	void AccessoryStereoState(AccessoryType type, bool enabled);

	void AccessoryAutoStreamState(AccessoryType type, bool enabled);

	void AccessoryAuracastState(AccessoryType type, bool enabled);

	void AccessorySoundDelayValue(AccessoryType type, int value);
}
