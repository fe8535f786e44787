/*
 * Creates the BLE scan manager after awaiting its BLE manager and hearing model from Singleton.
 * Dependencies lists both types, and the default initialization mode applies.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CyveZo.App.BLE;
using CyveZo.App.Common;

namespace CyveZo.App.Model.Managers.Scanning
{
	public class BleScanManagerFactory : IManagerFactory
	{
		public async Task<object> CreateInstance() => new BleScanManager(await Singleton.Get<IBLEManager>().ConfigureAwait(false), await Singleton.Get<IHearingModel>().ConfigureAwait(false));

		public List<Type> Dependencies => new List<Type> { typeof(IBLEManager), typeof(IHearingModel) };

		public ManagerInitializationMode InitializationMode => ManagerInitializationMode.Default;
	}
}
