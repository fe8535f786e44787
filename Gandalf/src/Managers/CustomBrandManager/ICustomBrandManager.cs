/*
 * Contract to read, replace and apply a set of custom colors.
 */
using MvvmCross.Plugin.Messenger;

namespace Gandalf.Managers.CustomBrandManager
{
    public interface ICustomBrandManager
    {
        void UseColors();
        void SetColors(CustomColors newColor);
        CustomColors GetColors();
    }
}
