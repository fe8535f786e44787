/*
 * Decides grace-period expiry by comparing a given UTC time against UtcStartTime plus Interval,
 * and requests view-model consent presentation.
 */
using System;
using CyveZo.App.Common;

namespace Gandalf.Consent
{
    public class IntervalBasedConsentGracePeriodHandler : IConsentGracePeriodHandler
    {
        public bool HasExpired(DateTime currentUtcTime)
        {
            return UtcStartTime + Interval > currentUtcTime;
        }


        public ConsentPresentationType PresentationType { get; } = ConsentPresentationType.ViewModel;

        /// <summary>
        /// Default is 2 * 7 = 14 days.
        /// </summary>
        public TimeSpan Interval { get; set; } = System.TimeSpan.FromDays(2 * 7);

        public DateTime UtcStartTime { get; set; } = DateTime.UtcNow;
    }
}
