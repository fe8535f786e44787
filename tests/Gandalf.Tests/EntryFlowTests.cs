/*
 * Checks that accepting the terms of use is stored in the persistence under the accepted-version
 * key and that declining withdraws it, seen both through the resolved ITermsManager and through a
 * new TermsManager built on the same persistence. The second test writes an older version straight
 * to the persistence, after which the terms count as not accepted and the updates must be shown.
 * Each test declines in finally, so the shared app is always left without an acceptance.
 */
using Gandalf.Managers;
using Gandalf.Terms;
using MvvmCross;
using Persistence;
using Xunit;

namespace Gandalf.Tests
{
    [Collection(nameof(RunningApp))]
    public class EntryFlowTests
    {
        /// <summary>
        /// Key under which the terms manager keeps the accepted version; the tests read and write
        /// it directly through the persistence.
        /// </summary>
        private const string AcceptedVersionKey = "settings.terms.of.use.accepted.version";

        [Fact]
        public void AcceptedTermsAreKeptAndDecliningWithdrawsThem()
        {
            Android.OS.Looper.PrepareMainLooper();
            var terms = Mvx.IoCProvider.Resolve<ITermsManager>();
            var persistence = Mvx.IoCProvider.Resolve<IPersistenceManager>();
            try
            {
                terms.AcceptTerms();

                Assert.True(terms.IsTermsAccepted());
                Assert.False(terms.MustShowUpdates());
                Assert.False(string.IsNullOrEmpty(persistence.GetUserSettingAsString(AcceptedVersionKey)));
                // A later start reads the acceptance back from the persistence.
                Assert.True(new TermsManager(persistence).IsTermsAccepted());
            }
            finally
            {
                // Declining in finally withdraws the acceptance even when an assertion above
                // failed, which the checks after the block rely on.
                terms.DeclineTerms();
            }

            Assert.False(terms.IsTermsAccepted());
            // A fresh manager on the same persistence also sees no acceptance, so declining
            // changed the stored value and not only in-memory state.
            Assert.False(new TermsManager(persistence).IsTermsAccepted());
        }

        [Fact]
        public void TermsAcceptedInAnOlderVersionAskForTheUpdates()
        {
            Android.OS.Looper.PrepareMainLooper();
            var terms = Mvx.IoCProvider.Resolve<ITermsManager>();
            var persistence = Mvx.IoCProvider.Resolve<IPersistenceManager>();
            try
            {
                // A version that is not the current one, written as if an older app had stored it.
                persistence.SetUserSetting(AcceptedVersionKey, "0.0-older");

                Assert.False(terms.IsTermsAccepted());
                Assert.True(terms.MustShowUpdates());
            }
            finally
            {
                terms.DeclineTerms();
            }

            // With the acceptance withdrawn, the updates are no longer asked for.
            Assert.False(terms.MustShowUpdates());
        }

    }
}
