/*
 * Registers the What's New use cases in the MvvmCross container as lazy singletons. Each is built
 * the first time it is resolved, with IoCConstruct supplying its constructor dependencies.
 */
using MvvmCross;
using MvvmCross.IoC;

namespace Gandalf
{
	public static class WhatsNewFeature
	{
		public static void Setup()
		{
			SetupData();
			SetupDomain();
		}

		private static void SetupDomain()
		{
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IGetWhatsNewUseCase>(() => Mvx.IoCProvider.IoCConstruct<GetWhatsNewUseCase>());
			Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IRegisterShownWhatsNewScreenUseCase>(() => Mvx.IoCProvider.IoCConstruct<RegisterShownWhatsNewScreenUseCase>());
		}

		private static void SetupData()
		{
		}
	}
}
