using System;
namespace Gandalf.Consent
{
    /// <summary>
    /// This grace period strategy show prompt a user in a dialog a number of times before showing a banner
    /// </summary>
    public class CountBasedConsentGracePeriodHandler : IConsentGracePeriodHandler
    {
        /// <summary>
        /// Stored only in memory, so it restarts at 0 for each instance.
        /// </summary>
        private int CurrentCount { get; set; } = 0;
        private DateTime LastCheckUtcDate { get; set; } = DateTime.UtcNow;
        public int NumberOfChecks { get; set; } = 2;
        public ConsentPresentationType PresentationType { get; } = ConsentPresentationType.Dialog;

        public bool HasExpired(DateTime currentTime)
        {
            var lastCheckUtc = LastCheckUtcDate;
            var currentCount = CurrentCount;
            // Only a later time counts as a new check. An equal or earlier time returns the stored
            // result unchanged.
            if (currentTime > lastCheckUtc)
            {
                LastCheckUtcDate = currentTime;

                currentCount += 1;
                CurrentCount = currentCount;
            }

            // With NumberOfChecks at 2, the second call with a later time returns true.
            return currentCount >= NumberOfChecks;
        }
    }
}
