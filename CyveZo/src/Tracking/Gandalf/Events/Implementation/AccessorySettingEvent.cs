/*
 * Reports accessory setting changes through the IEventTracker held by ActionEvent. Each method
 * builds a two-entry attribute dictionary, with the accessory type's Name() under "Type" and the
 * setting under "Result". It then sends that dictionary with the matching GandalfEventType. The
 * three switch methods turn their flag into text with TrackOnOff, while the sound delay is sent as
 * its number in text form.
 */
using System;
using System.Collections.Generic;
using CyveZo.App.Accessory.Enums;
using CyveZo.App.Tracking;
using CyveZo.App.Tracking.Events;
using CyveZo.App.Tracking.Extensions;
using CyveZo.App.Tracking.Gandalf.Enums;
using CyveZo.App.Tracking.Gandalf.Events;
using CyveZo.App.Tracking.Gandalf.Extensions;
using Tracking.Gandalf.Enums;
using Tracking.Gandalf.Events;

namespace Tracking.Gandalf.Events.Implementation;

public class AccessorySettingEvent : ActionEvent, IAccessorySettingEvent
{
	/// <summary>
	/// The tracker is handed to the base class, which exposes it as EventTracker to every method
	/// below.
	/// </summary>
	public AccessorySettingEvent(IEventTracker eventTracker)
		: base(eventTracker)
	{
	}

	public void AccessoryAuracastState(AccessoryType type, bool enabled)
	{
		Dictionary<string, string> eventAttributes = new Dictionary<string, string>
		{
			{ "Type", type.Name() },
			{ "Result", enabled.TrackOnOff() }
		};

		base.EventTracker.Event(GandalfEventType.AccessoryAuracastStatus, eventAttributes);
	}

	public void AccessoryAutoStreamState(AccessoryType type, bool enabled)
	{
		Dictionary<string, string> eventAttributes = new Dictionary<string, string>
		{
			{ "Type", type.Name() },
			{ "Result", enabled.TrackOnOff() }
		};

		base.EventTracker.Event(GandalfEventType.AccessoryAutoStreamStatus, eventAttributes);
	}

	/// <summary>
	/// The delay goes out as int.ToString text under "Result"; for example, a value of 120 is sent
	/// as "120".
	/// </summary>
	public void AccessorySoundDelayValue(AccessoryType type, int value)
	{
		Dictionary<string, string> eventAttributes = new Dictionary<string, string>
		{
			{ "Type", type.Name() },
			{ "Result", value.ToString() }
		};

		base.EventTracker.Event(GandalfEventType.AccessorySoundDelayValue, eventAttributes);
	}

	public void AccessoryStereoState(AccessoryType type, bool enabled)
	{
		Dictionary<string, string> eventAttributes = new Dictionary<string, string>
		{
			{ "Type", type.Name() },
			{ "Result", enabled.TrackOnOff() }
		};

		base.EventTracker.Event(GandalfEventType.AccessoryStereoStatus, eventAttributes);
	}
}
