/*
 * CommandManager takes a hearing model and a hearing system settings repository at construction
 * and hands both to each SaveHearingInstrumentCommand it is given. The command's ExecuteAsync does
 * all the work. Its task is returned as is, with no awaiting, null check or error handling here.
 */
using System.Threading.Tasks;
using CyveZo.App.Model;
using Gandalf.Repository.Interfaces;

namespace Gandalf.Managers.CommandInformation
{
    /// <summary>
    /// Runs commands against the hearing model and the stored hearing system settings.
    /// </summary>
    public class CommandManager
    {
        private readonly IHearingModel _hearingModel;
        private readonly IHearingSystemSettingsRepository _hearingSystemSettingsRepository;

        public CommandManager(IHearingModel hearingModel, IHearingSystemSettingsRepository hearingSystemSettingsRepository)
        {
            _hearingModel = hearingModel;
            _hearingSystemSettingsRepository = hearingSystemSettingsRepository;
        }

        public Task<CreateHearingInstrumentResult> SendCommand(SaveHearingInstrumentCommand command)
            => command.ExecuteAsync(_hearingModel, _hearingSystemSettingsRepository);
    }
}
