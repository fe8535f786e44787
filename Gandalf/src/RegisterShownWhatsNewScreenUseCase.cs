/*
 * Records the current app version in the What's New repository; GetWhatsNewUseCase then hides the
 * screen whenever a saved version contains that version string.
 */
using Gandalf.Classes;

namespace Gandalf
{
    public class RegisterShownWhatsNewScreenUseCase : IRegisterShownWhatsNewScreenUseCase
	{
        private readonly IWhatsNewRepository _whatsNewRepository;
        private readonly IAppInfo _appInfo;

		public RegisterShownWhatsNewScreenUseCase(IWhatsNewRepository whatsNewRepository, IAppInfo appInfo)
		{
            _whatsNewRepository = whatsNewRepository;
            _appInfo = appInfo;
        }

		public void Execute()
		{
            _whatsNewRepository.AddWhatsNewVersion(_appInfo.AppVersion);
        }
	}
}
