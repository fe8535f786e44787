/*
 * Manager factory that creates an HIPlatformDeviceManager at once, declaring no dependencies (a
 * null list) and the default initialization mode.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CyveZo.App.Common;

namespace CyveZo.App.HI
{
	public class HIPlatformDeviceManagerFactory : IManagerFactory
	{
		public Task<object> CreateInstance() => Task.FromResult<object>(new HIPlatformDeviceManager());

		public List<Type> Dependencies => null;

		public ManagerInitializationMode InitializationMode => ManagerInitializationMode.Default;
	}
}
