/*
 * Builds an AuracastManager after obtaining the hearing model and then the BLE manager from
 * Singleton. Dependencies names the same two types, so the list must change whenever the
 * constructor's arguments do.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CyveZo.App.BLE;
using CyveZo.App.Common;

namespace CyveZo.App.Model.Auracast.Manager
{
	public class AuracastManagerFactory : IManagerFactory
	{
		public async Task<object> CreateInstance() =>
			new AuracastManager(await Singleton.Get<IHearingModel>().ConfigureAwait(false), await Singleton.Get<IBLEManager>().ConfigureAwait(false));

		public List<Type> Dependencies => new List<Type> { typeof(IHearingModel), typeof(IBLEManager) };

		public ManagerInitializationMode InitializationMode => ManagerInitializationMode.Default;
	}
}
