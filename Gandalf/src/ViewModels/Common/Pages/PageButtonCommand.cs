/*
 * A command over a page view model that exposes its Model as ViewModel.
 */
using Gandalf.Classes;

namespace Gandalf.ViewModels.Common.Pages
{
    public abstract class PageButtonCommand : AbstractCommand<PageViewModelBase> {
    
        public PageViewModelBase ViewModel 
        { 
            get => Model; 
        }
    }
}
