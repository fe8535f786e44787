/*
 * Android locale manager that takes the SIM country from the telephony system service and leaves
 * all other behaviour, including persistence, to the base class.
 */
using CyveZo.App.Model.Managers.DeviceLocaleManager;
using Persistence;

namespace CyveZo.App.Model.Droid.Managers.DeviceLocaleManager
{
    public class DeviceLocaleManager : CyveZo.App.Model.Managers.DeviceLocaleManager.DeviceLocaleManager
    {
        public DeviceLocaleManager(IPersistenceManager persistenceManager)
            : base(persistenceManager)
        {
        }

        #region Protected methods

        /// <summary>
        /// The as-cast and ?. make this null when the service is not a TelephonyManager.
        /// </summary>
        protected override string GetSIMCountry() => 
            (global::Android.App.Application.Context.GetSystemService(global::Android.Content.Context.TelephonyService) as global::Android.Telephony.TelephonyManager)?.SimCountryIso;

        #endregion
    }
}
