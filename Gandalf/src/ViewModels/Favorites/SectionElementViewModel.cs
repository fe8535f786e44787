/*
 * Shared base for section header and content, holding an expanded flag that raises change
 * notification.
 */
using Gandalf.Cross.ViewModel;

namespace Gandalf.ViewModels.Favorites;

public class SectionElementViewModel : MvxSubviewModel
{
    private bool _isExpand;

    public virtual bool IsExpand
    {
        get => _isExpand;
        set => SetProperty(ref _isExpand, value);
    }
}
