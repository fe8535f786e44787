/*
 * A navigation-blocking strategy whose answer is set by hand through IsNavigationBlockedValue.
 */
using System;

namespace Gandalf.ViewModels.Common.Pages
{
    /// <summary>
    /// Sets the navigation option manually
    /// </summary>
    public class ManualNavigationBlockedStrategy : INavigationBlockedStrategy
    {
        private Action navigationChangedCallback;

        public ManualNavigationBlockedStrategy(Action navigationChangedCallback)
        {
            this.navigationChangedCallback = navigationChangedCallback;
        }


        private bool isNavigationBlockedValue;

        public bool IsNavigationBlockedValue
        {
            get => this.isNavigationBlockedValue;
            // Each set, even to the same value, calls the optional callback after storing the
            // value. The callback can therefore already read the new state through
            // IsNavigationBlocked.
            set
            {
                this.isNavigationBlockedValue = value;
                if(this.navigationChangedCallback != null)
                {
                    this.navigationChangedCallback();
                }
            }
        }

        public bool IsNavigationBlocked()
        {
            return this.IsNavigationBlockedValue;
        }
    }
}
