/*
 * Records a value for a UserDimension, given either as a CustomDimension member or as a plain
 * integer.
 */
using CyveZo.App.Tracking.Events;

namespace CyveZo.App.Tracking.Gandalf.Events;

public interface ICustomDimensionEvent : ITrackingEvent
{
	void SetCustomDimension(CustomDimension val, UserDimension dimension);

	void SetCustomDimension(int val, UserDimension dimension);
}
