/*
 * Values that ICustomDimensionEvent.SetCustomDimension can record against a UserDimension.
 */
using Tracking.Gandalf;

namespace CyveZo.App.Tracking.Gandalf.Events;

public enum CustomDimension
{
	Enabled,
	Disabled,
	Demo,
	Active,
	Mixin,
	Watch,
	SmartPhone
}
