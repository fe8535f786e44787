namespace Gandalf.ViewModels.Common
{
    /// <summary>
    /// A view model that can close itself.
    /// </summary>
    public interface ICloseable
    {
        void Close();
    }
}
