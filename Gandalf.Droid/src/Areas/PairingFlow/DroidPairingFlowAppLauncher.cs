/*
 * Opens or installs a companion app by passing an application id read from string resources to
 * IAppLauncher, then ends the current process after handing off. ApplicationId is virtual, so
 * subclasses can swap in another id while CanOpenApp, OpenApp and OpenStore stay unchanged.
 */
using System;
using Android.Content;
using Android.OS;
using Gandalf.PairingFlow.Interfaces;
using Gandalf.Utils;

namespace Gandalf.Droid.Areas.PairingFlow
{
    /// <summary>
    /// A Android specific implementation of the <see cref="IPairingFlowAppLauncher" />.
    /// </summary>
    public class DroidPairingFlowAppLauncher: IPairingFlowAppLauncher
    {
        #region Private Members
        
        private readonly IAppLauncher _appLauncher;
        private readonly Context _context;
        
        #endregion
        
        #region Lifecycle
        
        /// <summary>
        /// Initializes a new instance of the <see cref="DroidPairingFlowAppLauncher"/> class.
        /// </summary>
        public DroidPairingFlowAppLauncher(Context context, IAppLauncher appLauncher)
        {
            // Both dependencies are required; a null for either throws here at construction rather
            // than on first use.
            _context = context ?? throw new ArgumentNullException(nameof(context));
            _appLauncher = appLauncher ?? throw new ArgumentNullException(nameof(appLauncher));
        }
        
        #endregion
        
        #region IPairingFlowAppLauncher Implementation

        /// <summary>
        /// Read from resources on every access; the value is not cached.
        /// </summary>
        public virtual string ApplicationId => _context.Resources.GetString(Resource.String.pairing_flow_fenlario_enhance_select_application_id);

        public bool CanOpenApp()
        {
            return _appLauncher.CanOpenApp(ApplicationId);
        }

        public void OpenStore()
        {
            _appLauncher.OpenStore(ApplicationId);
            
            // Close and kill the app
            KillApp();
        }

        public void OpenApp()
        {
            _appLauncher.OpenApp(ApplicationId);
            
            // Close and kill the app
            KillApp();
        }
        
        #endregion
        
        #region Helpers
        
        private void KillApp()
        {
            // Kills this app's own process, so callers of OpenApp or OpenStore never get control
            // back.
            Process.KillProcess(Process.MyPid());
        }
        
        #endregion
    }
}
