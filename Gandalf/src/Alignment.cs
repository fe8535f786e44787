/*
 * Placement choice; Default is zero, the value of an unset field.
 */
namespace Gandalf
{
    public enum Alignment
    {
        Default,
        Left,
        Center,
        Right,
        Bottom,
        Top
    }
}
