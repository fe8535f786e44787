/*
 * Creates consent flows through the inherited StartNew, keyed by a fresh Guid, and stamps each one
 * with its creation time and the view model that launched it.
 */
using System;
using MvvmCross.ViewModels;
using Gandalf.Classes;

namespace Gandalf.Consent
{
    /// <summary>
    /// Class that manages a list of consent flows
    /// </summary>
    public class ConsentFlowManager : NavigationStateManager<Guid, ConsentFlow>
    {
        public ConsentFlowManager()
        {
        }

        /// <summary>
         /// Starts new Consent flow
         /// </summary>
         /// <param name="launcher">View model that starts the consent flow</param>
         /// <returns>Returns instance of <see cref="ConsentFlow"/></returns>
        public ConsentFlow StartNewConsentFlow(IMvxViewModel launcher)
        {
            // A null launcher throws before StartNew runs, so no flow is registered for it.
            if (launcher == null) { throw new ArgumentNullException(nameof(launcher)); }

            var newFlow = StartNew(Guid.NewGuid());
            newFlow.CreatedDate = DateTimeOffset.Now;
            newFlow.Launcher = launcher;

            return newFlow;
        }
    }
}
