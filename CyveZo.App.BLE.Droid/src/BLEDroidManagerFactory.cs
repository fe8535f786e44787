/*
 * Builds a BLEDroidManager for the given Android context, declaring no dependencies and
 * ManagerInitializationMode.OnNextLoop as its initialization mode.
 */
namespace CyveZo.App.BLE.Droid
{
	using Android.Content;
	using CyveZo.App.Common;
	using System;
	using System.Collections.Generic;
	using System.Threading.Tasks;

	public class BLEDroidManagerFactory : IManagerFactory
	{
		private readonly Context _context;

		public BLEDroidManagerFactory(Context context)
		{
			_context = context;
		}

		public Task<object> CreateInstance()
		{
			return Task.FromResult<object>(new BLEDroidManager(_context));
		}

		public List<Type> Dependencies => null;

		public ManagerInitializationMode InitializationMode => ManagerInitializationMode.OnNextLoop;
	}
}
