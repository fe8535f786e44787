/*
 * Abstract base for wearable support. DeviceManager asks its subclass to create a
 * ConnectionManager and a ModelObserver, but only when the given session is available, and it
 * tracks whether these objects are active. DeviceSession represents the platform link that reports
 * readiness and sends messages. The factory declares no dependencies and synchronous
 * initialization.
 */
using System;
using System.Collections.Generic;

using CyveZo.App.Common;

namespace Gandalf.Wearables
{
	public abstract class DeviceManagerFactory : IManagerFactory, ICreator<object>
    {
		public abstract System.Threading.Tasks.Task<object> CreateInstance();

		/// <summary>
		/// Returns null rather than an empty list.
		/// </summary>
		public List<Type> Dependencies => null;

		public ManagerInitializationMode InitializationMode => ManagerInitializationMode.Sync;
	}
    
    public abstract class DeviceManager : IDeviceManager
    {
		public bool Active {
            get;
            private set;
        }
        
        public ConnectionManager ConnectionManager { get; private set; }
        public ModelObserver ModelObserver { get; private set; }

        protected DeviceManager ()
		{
			this.Active = false;
		}

        /// <summary>
        /// If the session is not available, nothing is created and Active keeps its value; calling
        /// this again while active replaces both objects.
        /// </summary>
        public void StartupWithSession(DeviceSession session)
        {
            if (session.IsAvailable())
            {
                this.ConnectionManager = this.CreateConnectionManager();
                this.ModelObserver = this.CreateModelObserver();

                this.Active = true;
            }
        }

        public abstract bool Start();
        /// <summary>
        /// Does nothing when the manager is not active; otherwise it drops both references and sets
        /// Active to false.
        /// </summary>
        public void CloseDown()
        {
            if (this.Active)
            {
                this.ConnectionManager = null;
                this.ModelObserver = null;

                this.Active = false;
            }
        }

        public abstract bool DeviceHasPairedDevice();
        public abstract bool DeviceHasAppInstalled();

        public abstract ConnectionManager CreateConnectionManager();
        public abstract ModelObserver CreateModelObserver();
    }

    public abstract class DeviceSession
    {
        public abstract void Activate(object owner);

        public abstract bool HasPairedDevice();
        public abstract bool HasAppInstalled();

        public abstract bool IsAvailable();

        public abstract bool IsReady();

        /// <summary>
        /// Returns false unless a subclass overrides it.
        /// </summary>
        public virtual bool IsSupported() { return false; }
        public abstract void SendMessage(Message message);
    }
}
