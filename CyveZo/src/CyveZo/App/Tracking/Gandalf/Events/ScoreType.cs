/*
 * None is set to -1, so First is 0 and Second is 1. This makes default(ScoreType) First, not None.
 */
namespace CyveZo.App.Tracking.Gandalf.Events;

public enum ScoreType
{
	None = -1,
	First,
	Second
}
