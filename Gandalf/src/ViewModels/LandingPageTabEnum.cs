namespace Gandalf.ViewModels
{
    /// <summary>
    /// The main screen's tabs, by their index in the bottom menu.
    /// </summary>
    public enum LandingPageTabEnum
    {
        HomeTab = 0,
        ConnectivityTab = 1,
        PersonalTab = 2,
        MoreTab = 3,
    }
}
