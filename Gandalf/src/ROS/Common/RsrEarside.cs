/*
 * Ear-side choices, with Undefined as the zero default and Both declared between Left and Right.
 */
namespace Gandalf.ROS.Common
{
    public enum RsrEarside
    {
        Undefined,
        Left,
        Both,
        Right
    }
}
