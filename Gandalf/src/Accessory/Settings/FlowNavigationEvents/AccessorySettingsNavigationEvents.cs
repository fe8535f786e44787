/*
 * Carries the accessory settings flow's events between the pages that raise them and the code that
 * drives the flow. Each Raise method invokes its event at once on the calling thread, with this
 * object as sender. AccessorySettingsManager, for one, subscribes to the back, exit and
 * device-deleted events and stops the flow on them.
 */
using System;
using Gandalf.Accessory.Settings.Interfaces;
using Gandalf.Accessory.Settings.Page.Base;

namespace Gandalf.Accessory.Settings.FlowNavigationEvents
{
    public class AccessorySettingsNavigationEvents : IAccessorySettingsFlowNavigationEvents
    {
		#region Public Events

        /// <summary>
        /// An event with no subscribers is null, so the null-conditional invocations below turn
        /// raising it into a no-op.
        /// </summary>
        public event EventHandler PermissionGranted;
		public event EventHandler BluetoothEnabled;
		public event EventHandler<AccessoryEventArgs> AccessoryFound;
		public event EventHandler AccessoryNotFound;
		public event EventHandler AccessoryNotMagicPaired;
		public event EventHandler UserPressedTryAgainNotFoundDevice;
		public event EventHandler UserTappedBackButton;
		public event EventHandler UserTappedExitButton;
        public event EventHandler DeviceDeleted;
        public event EventHandler UnsuccessfulFirmwareUpdate;

		#endregion

		#region Methods

		/// <summary>
		/// This is the only event with a payload. The parameter is wrapped without a null check, so
		/// subscribers receive whatever the caller passed, null included.
		/// </summary>
		public void RaiseAccessoryFound(AccessorySettingsFlowParameter accessoryFound)
		{
			AccessoryFound?.Invoke(this, new AccessoryEventArgs(accessoryFound));
		}

		public void RaiseAccessoryNotFound()
		{
			AccessoryNotFound?.Invoke(this, EventArgs.Empty);
		}

		public void RaiseAccessoryNotMagicPaired()
		{
			AccessoryNotMagicPaired?.Invoke(this, EventArgs.Empty);
		}

		public void RaiseBluetoothEnabled()
		{
			BluetoothEnabled?.Invoke(this, EventArgs.Empty);
		}

		public void RaisePermissionGranted()
		{
			PermissionGranted?.Invoke(this, EventArgs.Empty);
		}

		public void RaiseUserPressedTryAgainNotFoundDevice()
		{
			UserPressedTryAgainNotFoundDevice?.Invoke(this, EventArgs.Empty);
		}

		public void RaiseUserTappedBackButton()
		{
			UserTappedBackButton?.Invoke(this, EventArgs.Empty);
		}

		public void RaiseUserTappedExitButton()
		{
			UserTappedExitButton?.Invoke(this, EventArgs.Empty);
		}

		public void RaiseDeviceDeleted()
		{
            DeviceDeleted?.Invoke(this, EventArgs.Empty);
        }
        
		public void RaiseUnsuccessfulFirmwareUpdate()
		{
			UnsuccessfulFirmwareUpdate?.Invoke(this, EventArgs.Empty);
		}
        #endregion
    }
}
