/*
 * Creates the HearingModel from the flags and demo configuration given at construction. The
 * checker comes from the checker factory, or is null when no factory was given. The factory
 * declares no dependencies and asks for EAGER initialization.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CyveZo.App.Common;

namespace CyveZo.App.Model
{
	/// <summary>
	/// Makes the hearing model; when not running in a device it shows the demo instruments that
	/// the demo configuration describes.
	/// </summary>
	public class HearingModelFactory : IManagerFactory
	{
		private readonly bool _runningInDevice;
		private readonly bool _runningOnDroid;
		private readonly IDemoModeConfiguration _demoModeConfiguration;
		private readonly HearingInstrumentCheckerFactory _hearingInstrumentCheckerFactory;

		public HearingModelFactory(bool runningInDevice, bool runningOnDroid, IDemoModeConfiguration demoModeConfiguration, HearingInstrumentCheckerFactory hearingInstrumentCheckerFactory)
		{
			_runningInDevice = runningInDevice;
			_runningOnDroid = runningOnDroid;
			_demoModeConfiguration = demoModeConfiguration;
			_hearingInstrumentCheckerFactory = hearingInstrumentCheckerFactory;
		}

		/// <summary>
		/// Each call makes a new HearingModel and a new checker, and completes synchronously.
		/// </summary>
		public Task<object> CreateInstance() =>
			Task.FromResult<object>(new HearingModel(_runningInDevice, _runningOnDroid, _demoModeConfiguration, _hearingInstrumentCheckerFactory?.Create()));

		public List<Type> Dependencies => null;

		public ManagerInitializationMode InitializationMode => ManagerInitializationMode.EAGER;
	}
}
