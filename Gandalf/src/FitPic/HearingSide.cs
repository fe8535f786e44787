/*
 * Left or right side; Left is the default zero value.
 */
namespace Gandalf.FitPic;

public enum HearingSide
{
    Left,
    Right
}
