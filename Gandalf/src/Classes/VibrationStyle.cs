/*
 * Fixed vibration styles: three strengths, Light to Heavy, plus Error.
 */
namespace Gandalf.Classes;

public enum VibrationStyle
{
    Light,
    Medium,
    Heavy,
    Error
}
