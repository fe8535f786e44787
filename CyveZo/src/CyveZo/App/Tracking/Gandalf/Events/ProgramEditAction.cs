/*
 * Edit steps passed to IProgramEditEvent.Edited; Exit is zero, the default.
 */
namespace CyveZo.App.Tracking.Gandalf.Events;

public enum ProgramEditAction
{
	Exit,
	Enter,
	Cancel,
	Save
}
