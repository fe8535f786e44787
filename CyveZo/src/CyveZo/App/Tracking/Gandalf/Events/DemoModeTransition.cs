/*
 * Direction of a demo mode change, reported through IDemoModeEvent.TransitionChanged.
 */
namespace CyveZo.App.Tracking.Gandalf.Events;

public enum DemoModeTransition
{
	Enter,
	Exit
}
