namespace Gandalf.ViewModels.SettingsItem
{
    /// <summary>
    /// A setting shown with an icon.
    /// </summary>
    public interface IIconSettingsItem
    {
        string IconName { get; }
    }
}
