/*
 * Manager factory that creates a BLENameManager at once, declaring no dependencies (a null list)
 * and the default initialization mode.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CyveZo.App.Common;

namespace CyveZo.App.HI.GATT
{
	public class BLENameManagerFactory : IManagerFactory
	{
		public Task<object> CreateInstance() => Task.FromResult<object>(new BLENameManager());

		public List<Type> Dependencies => null;

		public ManagerInitializationMode InitializationMode => ManagerInitializationMode.Default;
	}
}
