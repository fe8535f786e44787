/*
 * Keys that ICustomDimensionEvent.SetCustomDimension records values against.
 */
namespace CyveZo.App.Tracking.Gandalf.Events;

public enum UserDimension
{
	DemoMode,
	TSG,
	ExperienceLevel,
	NumberOfPrograms,
	Watch,
	NotificationStatus,
	OptimizeMFI,
	NumberOfFavorites
}
