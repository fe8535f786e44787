namespace Gandalf.ViewModels
{
    /// <summary>
    /// Answers, from the platform's screens, whether the home screen exists and is shown, and hands out its view model.
    /// </summary>
    public interface IHomeViewModelProvider
    {
        bool IsHomeViewModelAvailable();
        bool IsHomeCurrentlyPresented();
        HomeViewModel GetCurrentHomeViewModel();
    }
}
