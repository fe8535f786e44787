/*
 * Keeps the latest discovery fraction and exposes it three ways: as a floored whole percent, as a
 * "N %" string, and as a flag that is true only while the fraction lies strictly between 0 and 1.
 */
using System;
using CyveZo.App.Common;

namespace Gandalf.ConnectionProgress
{
    public class HearingSystemDiscoverProgress : NotifyPropertyChangedBase
    {
        private double discoverProgress;
        private bool discoverInProgress;


        internal HearingSystemDiscoverProgress()
        {
        }

        public bool DiscoverInProgress
        {
            get { return discoverInProgress; }
            private set
            {
                discoverInProgress = value;
                RaisePropertyChanged(() => DiscoverInProgress );
            }
        }

        public double DiscoverProgress
        {
            // Floors the fraction times 100: 0.999 reads as 99 and 1.0 as 100.
            get { return Convert.ToInt32(Math.Floor(discoverProgress * 100)); }
            private set
            {
                discoverProgress = value;
                RaisePropertyChanged(() => DiscoverProgress );
            }
        }

        public string DiscoverProgressFormatted
        {
            get { return $"{DiscoverProgress} %"; }
        }

        public void UpdateDiscoverProgress(double discoverProgress)
        {
            DiscoverProgress = discoverProgress;
            // Both ends count as not in progress: a fraction of 0 or 1 sets DiscoverInProgress to
            // false.
            if (discoverProgress > 0 && discoverProgress < 1)
            {
                DiscoverInProgress = true;
                return;
            }
            DiscoverInProgress = false;
        }
    }
}
