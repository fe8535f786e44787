using Gandalf.Classes;

namespace Gandalf.ViewModels.SettingsItem
{
    /// <summary>
    /// A setting shown as a settings item: its header and description texts.
    /// </summary>
    public interface IHeaderSettingsItem
    {
        StringsIds HeaderText { get; }
        StringsIds DescriptionText { get; }
    }
}
