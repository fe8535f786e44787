/*
 * Carries the view model type the fitting rating flow navigates to next.
 */
using System;

namespace Gandalf.ViewModels.FittingRating
{
    public class NavigationEventArgs : EventArgs
    {
        public Type NextPage { get; set; }
    }
}
