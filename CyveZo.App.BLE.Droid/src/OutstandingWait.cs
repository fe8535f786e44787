/*
 * Bundles a byte result, a success flag and a manual-reset wait handle, initially unsignalled.
 */
using System.Threading;

namespace CyveZo.App.BLE.Droid
{
	internal class OutstandingWait
	{
		internal byte[] Result { get; set; } = new byte[0];

		internal EventWaitHandle Handle { get; } = new EventWaitHandle(false, EventResetMode.ManualReset);

		internal bool Success { get; set; }
	}
}
