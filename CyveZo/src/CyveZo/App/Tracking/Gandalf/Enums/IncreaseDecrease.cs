/*
 * Two-way direction flag; Decrease is zero, the default value.
 */
namespace CyveZo.App.Tracking.Gandalf.Enums;

public enum IncreaseDecrease
{
	Decrease,
	Increase
}
