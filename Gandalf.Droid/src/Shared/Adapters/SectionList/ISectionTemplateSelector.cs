using MvvmCross.DroidX.RecyclerView.ItemTemplates;

namespace Gandalf.Droid.Shared.Adapters.SectionList
{
    /// <summary>
    /// A custom template selector that has the ability to identify when a template should be a section header or a list item.
    /// </summary>
    public interface ISectionTemplateSelector : IMvxTemplateSelector
    {
        /// <summary>
        /// Determines if the template for the related viewtype is a header or list item.
        /// </summary>
        /// <param name="fromViewType">The viewtype to check if it is a header or not header.</param>
        /// <returns>True if it is a header item, false if it's a standard list item.</returns>
        bool IsHeader(int fromViewType);
    }
}
