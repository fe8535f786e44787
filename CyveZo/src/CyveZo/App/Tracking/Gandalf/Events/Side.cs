/*
 * Which device a report concerns. None is zero, so default(Side) means no side.
 */
using Tracking.Gandalf;

namespace CyveZo.App.Tracking.Gandalf.Events;

public enum Side
{
	None,
	Left,
	Right,
	Both
}
