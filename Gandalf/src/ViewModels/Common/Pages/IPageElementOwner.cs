using System.Collections.ObjectModel;

namespace Gandalf.ViewModels.Common.Pages
{
    /// <summary>
    /// A page or page element that holds child page elements.
    /// </summary>
    public interface IPageElementOwner
    {
        ObservableCollection<PageElementViewModel> Elements { get; }
    }
}
