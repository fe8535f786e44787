/*
 * Shares one settable PersonalViewModel across the app through a static property.
 */
namespace Gandalf
{
    public static class Parameters
    {
        public static PersonalViewModel ViewModel { get; set; }
    }
}
