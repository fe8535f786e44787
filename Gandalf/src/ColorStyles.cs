/*
 * Values are explicit and Undefined is -1, so default zero means Light.
 */
namespace Gandalf
{
    public enum ColorStyles
    {
        Undefined = -1,

        Light = 0,

        Dark = 1,

        Shared = 2,

        SharedDark = 3,

        Secondary = 4
    }
}
