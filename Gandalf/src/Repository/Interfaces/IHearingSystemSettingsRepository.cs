using CyveZo.App.Model;

namespace Gandalf.Repository.Interfaces
{
    /// <summary>
    /// Stored settings of the user's hearing system.
    /// </summary>
    public interface IHearingSystemSettingsRepository
    {
        void SaveHearingInstrumentProfile(HearingInstrumentProfile profile);
    }
}
