using System.Threading.Tasks;

namespace Gandalf.ViewModels.SettingsItem
{
    /// <summary>
    /// A setting shown with a switch; WriteSwitchValue writes the value and answers whether it succeeded.
    /// </summary>
    public interface ISwitchSettings
    {
        bool SwitchValue { get; set; }
        bool IsToggleSetting { get; }
        Task<bool> WriteSwitchValue(bool value);
    }
}
