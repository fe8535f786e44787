namespace Gandalf.ViewModels.Common.Pages
{
    /// <summary>
    /// Decides whether a page's footer navigation is blocked.
    /// </summary>
    public interface INavigationBlockedStrategy
    {
        bool IsNavigationBlocked();
    }
}
