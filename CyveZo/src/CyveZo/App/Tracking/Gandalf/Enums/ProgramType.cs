/*
 * Separates a favorite program from a standard one; Favorite is zero, the default.
 */
namespace CyveZo.App.Tracking.Gandalf.Enums;

public enum ProgramType
{
	Favorite,
	Standard
}
