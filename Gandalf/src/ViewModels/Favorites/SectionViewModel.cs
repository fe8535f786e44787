/*
 * Pairs a section header with its content as subviews and keeps their expanded state in step with
 * its own.
 */
using Gandalf.Cross.ViewModel;

namespace Gandalf.ViewModels.Favorites;

public class SectionViewModel : MvxSubviewModel
{
    private SectionHeaderViewModel _sectionHeaderViewModel;

    public SectionHeaderViewModel SectionHeaderViewModel
    {
        get => _sectionHeaderViewModel;
        // Removes the old header from the subview list before adding the new one, so only the
        // current header stays registered. A newly set header keeps its own IsExpand until this
        // section's flag next changes.
        set
        {
            RemoveSubviewModel(_sectionHeaderViewModel);
            _sectionHeaderViewModel = value;
            AddSubviewModel(_sectionHeaderViewModel);
        }
    }

    private SectionContentViewModel _sectionContentViewModel;
    public SectionContentViewModel SectionContentViewModel
    {
        get => _sectionContentViewModel;
        // Swaps the content view model in the same way as the header.
        set
        {
            RemoveSubviewModel(_sectionContentViewModel);
            _sectionContentViewModel = value;
            AddSubviewModel(_sectionContentViewModel);
        }
    }


    private bool _isExpand;
    public bool IsExpand
    {
        get => _isExpand;
        set
        {
            // Only a real change is pushed down, and a null header or content is skipped.
            if (SetProperty(ref _isExpand, value))
            {
                if (SectionHeaderViewModel != null)
                {
                    SectionHeaderViewModel.IsExpand = _isExpand;
                }
                if (SectionContentViewModel != null)
                {
                    SectionContentViewModel.IsExpand = _isExpand;
                }
            }
        }
    }
}
