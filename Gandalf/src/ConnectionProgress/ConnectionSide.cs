/*
 * Names the left or right side of a connection; Left is zero.
 */
namespace Gandalf.ConnectionProgress;

public enum ConnectionSide
{
    Left,
    Right
}
