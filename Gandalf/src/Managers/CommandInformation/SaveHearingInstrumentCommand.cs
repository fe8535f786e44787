using System.Linq;
using System.Threading.Tasks;
using CyveZo.App.Model;
using Gandalf.Repository.Interfaces;

namespace Gandalf.Managers.CommandInformation
{
    /// <summary>
    /// Creates the hearing instrument profile from the paired live instruments and saves it. Fails
    /// without saving when nothing is paired or a paired instrument is not supported.
    /// </summary>
    public class SaveHearingInstrumentCommand
    {
        public Task<CreateHearingInstrumentResult> ExecuteAsync(IHearingModel hearingModel, IHearingSystemSettingsRepository repository)
        {
            var paired = hearingModel.LiveHearingSystem.GetPairedHearingInstruments();
            if (!paired.Any())
            {
                return Task.FromResult(new CreateHearingInstrumentResult(false, false));
            }

            var checker = new HearingInstrumentChecker();
            if (paired.Any(hi => !checker.IsSupported(hi.Info.ProductName)))
            {
                return Task.FromResult(new CreateHearingInstrumentResult(false, true));
            }

            hearingModel.CreateHearingInstrumentProfile();
            repository.SaveHearingInstrumentProfile(hearingModel.HearingInstrumentProfile);
            return Task.FromResult(new CreateHearingInstrumentResult(true, false));
        }
    }
}
