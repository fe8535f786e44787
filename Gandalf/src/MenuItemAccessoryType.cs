/*
 * Default, which is zero, differs from None, so unset and explicitly none stay distinguishable.
 */
namespace Gandalf
{
    public enum MenuItemAccessoryType
    {
        Default,
        None,
        NavigationArrow
    }
}
