/*
 * Resolves consent without any user interaction by mapping cloud status states straight to a
 * result. It returns tasks that are already completed, so callers awaiting them never wait, and
 * abort does nothing.
 */
using System.Threading.Tasks;
using CyveZo.App.Common;
using CyveZo.App.Model;
using CyveZo.App.Model.Consent;
using Persistence;

namespace Gandalf.Consent
{
    public class ConsentHandlerForNoAction : IConsentHandler
    {
        private static IPersistenceManager PersistenceManager { get; }
        static ConsentHandlerForNoAction()
        {
            // The static constructor blocks on the singleton lookup the first time the type is
            // used, so the persistence manager is set before any instance exists.
            var persistenceTask = Singleton.Get<IPersistenceManager>();
            persistenceTask.Wait();
            PersistenceManager = persistenceTask.Result;
        }

        public void AbortConsentFlow(IConsentManager mgr)
        {

        }

        public Task<ConsentResult> HandleConsentNeededAsync(IConsentManager mgr, ConsentState state)
        {
            var result = ConsentResult.Unknown;
            var task = new TaskCompletionSource<ConsentResult>();

            // Cloud accepted maps to the declines-newly-added-services result and cloud refused to
            // only mandatory accepted; the default status and every other state stay Unknown.
            if (state == ConsentState.CloudStatusAccepted)
            {
                result = ConsentResult.PrivacyExistingConsentFlowUserDeclinesNewlyAddedServices;
            }
            else if (state == ConsentState.CloudStatusRefused)
            {
                result = ConsentResult.PrivacyFlowOnlyMandatoryAccepted;
            }
            else if (state == ConsentState.CloudStatusDefault)
            {
                result = ConsentResult.Unknown;
            }

            task.SetResult(result);

            return task.Task;
        }

        public Task<ConsentResult> UserConsentRegistered(IConsentManager mgr, ConsentResponse context)
        {
            TaskCompletionSource<ConsentResult> task = new TaskCompletionSource<ConsentResult>();
            // A null response yields Unknown instead of throwing; otherwise the response's
            // existing result is returned without being posted anywhere.
            if (context != null)
            {
                task.SetResult(context.ConsentResult);
            }
            else
            {
                task.SetResult(ConsentResult.Unknown);
            }

            return task.Task;
        }
    }
}
