using System.Linq;
using System.Threading.Tasks;
using CyveZo.App.Model;
using Gandalf.Managers.CommandInformation;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace Gandalf.ViewModels.BleDevice
{
    /// <summary>
    /// The step that creates the user's hearing instruments after pairing. The parameter tells
    /// whether it is shown again after a failed attempt; it closes with what the paired live
    /// instruments allow.
    /// </summary>
    public class CreateHearingInstrumentViewModel : MvxViewModel<bool, CreateHearingInstrumentResult>
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly IHearingModel _hearingModel;

        public CreateHearingInstrumentViewModel(IMvxNavigationService navigationService, IHearingModel hearingModel)
        {
            _navigationService = navigationService;
            _hearingModel = hearingModel;
            CreateCommand = new MvxAsyncCommand(CreateAsync);
        }

        public bool IsRetry { get; private set; }

        public IMvxAsyncCommand CreateCommand { get; }

        public override void Prepare(bool parameter)
        {
            IsRetry = parameter;
        }

        private async Task CreateAsync()
        {
            var paired = _hearingModel.LiveHearingSystem.GetPairedHearingInstruments();
            var checker = new HearingInstrumentChecker();
            bool unknown = paired.Any(hi => !checker.IsSupported(hi.Info.ProductName));
            await _navigationService.Close(this, new CreateHearingInstrumentResult(paired.Any() && !unknown, unknown));
        }
    }
}
