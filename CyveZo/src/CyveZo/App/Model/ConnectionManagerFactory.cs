/*
 * Builds a ConnectionManager from four singletons that it awaits one at a time. Dependencies names
 * the same four types that CreateInstance resolves.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CyveZo.App.BLE;
using CyveZo.App.Common;
using Persistence;

namespace CyveZo.App.Model
{
	public class ConnectionManagerFactory : IManagerFactory
	{
		/// <summary>
		/// Each singleton is awaited in constructor-argument order. ConfigureAwait(false) lets the
		/// rest of the method run off the caller's context.
		/// </summary>
		public async Task<object> CreateInstance() =>
			new ConnectionManager(
				await Singleton.Get<IHearingModel>().ConfigureAwait(false),
				await Singleton.Get<IConnectionManagerConfiguration>().ConfigureAwait(false),
				await Singleton.Get<IBLEManager>().ConfigureAwait(false),
				await Singleton.Get<IPersistenceManager>().ConfigureAwait(false));

		/// <summary>
		/// This list must name the same types that CreateInstance resolves. A new list is built on
		/// every read.
		/// </summary>
		public List<Type> Dependencies => new List<Type> { typeof(IHearingModel), typeof(IConnectionManagerConfiguration), typeof(IBLEManager), typeof(IPersistenceManager) };

		public ManagerInitializationMode InitializationMode => ManagerInitializationMode.Default;
	}
}
