/*
 * Base for section bodies that adds nothing to SectionElementViewModel.
 */
namespace Gandalf.ViewModels.Favorites;

public class SectionContentViewModel : SectionElementViewModel
{
}
