using System;

namespace CyveZo.App.Model.FirmwareUpdate
{
	/// <summary>
	/// A firmware update that could not be done, with the reason.
	/// </summary>
	public class FirmwareUpdateException : Exception
	{
		public FirmwareUpdateException(FirmwareUpdateManagerFirmwareUpdateIdleStatus idleStatus, string message, bool rollbackRequired = false)
			: base(message)
		{
			IdleStatus = idleStatus;
			RollbackRequired = rollbackRequired;
		}

		public FirmwareUpdateManagerFirmwareUpdateIdleStatus IdleStatus { get; }

		public bool RollbackRequired { get; }
	}
}
