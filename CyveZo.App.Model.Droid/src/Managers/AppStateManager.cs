/*
 * Turns per-activity lifecycle calls into app-wide state by counting them. _balanceActive tracks
 * started but not stopped activities, and _balanceFocus tracks focused ones. Only the step from 0
 * to 1 or back to 0 reaches the base class. Moving between activities therefore reports no sleep
 * as long as the next one starts before the previous one stops.
 */
using Android.Runtime;
using CyveZo.App.Common.Logging;

namespace CyveZo.App.Model.Droid.Managers
{
    public class AppStateManager : CyveZo.App.Model.Managers.AppStateManager.AppStateManager
    {
        private static readonly CyveZo.App.Common.Logging.ILogger Logger = CyveZo.App.Common.Logging.LogProvider.LogManager.GetLogger<AppStateManager>();

        private int _balanceActive;
        private int _balanceFocus;

        public override void OnStart() { }

        public override void OnResume()
        {
            Logger.Trace("OnResume {0} to {1}", this._balanceActive, this._balanceActive + 1);
            // For example, a count going from 0 to 1 calls ChangeState(true, current focus), while
            // 1 to 2 only increments.
            if (++this._balanceActive == 1)
            {
                ChangeState(true, base.IsAppFocused);
            }
        }

        public override void OnSleep()
        {
            Logger.Trace("OnSleep {0} to {1}", this._balanceActive, this._balanceActive - 1);
            // The guard keeps the count from going negative when a stop has no matching start.
            if (this._balanceActive > 0)
            {
                this._balanceActive--;
            }
            
            // This also holds when the count was already 0, so an unmatched OnSleep calls
            // base.OnSleep again.
            if (this._balanceActive == 0)
            {
                base.OnSleep();
            }
        }

        public override void OnFocus()
        {
            Logger.Trace("OnFocus {0} to {1}", this._balanceFocus, this._balanceFocus + 1);
            if (++this._balanceFocus == 1)
            {
                base.OnFocus();
            }
        }

        public override void OnLostFocus()
        {
            Logger.Trace("OnLostFocus {0} to {1}", this._balanceFocus, this._balanceFocus - 1);
            if (this._balanceFocus > 0)
            {
                this._balanceFocus--;
            }

            // As in OnSleep, an unmatched OnLostFocus at 0 reaches the base again.
            if (this._balanceFocus == 0)
            {
                base.OnLostFocus();
            }
        }
    }
}
