/*
 * Unknown is zero, so an unset audio status reads Unknown.
 */
namespace Gandalf
{
    public enum AudioStatus
    {
        Unknown,
        DefinitelyUnmuted
    }
}
