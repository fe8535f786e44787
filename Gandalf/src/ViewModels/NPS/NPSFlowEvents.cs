/*
 * Relays each step of the NPS dialog flow as a .NET event: the dialogs call the Raise methods, and
 * whatever coordinates the flow subscribes to the matching events. Each Raise method invokes its
 * event through a null-conditional call, so raising an event with no subscribers does nothing.
 */
using System.Collections.Generic;
using Gandalf.Managers.StartupManager.Rules;

namespace Gandalf.ViewModels.NPS
{
    public class NPSFlowEvents : INPSFlowEvents
    {
        public event System.EventHandler<int> UserSelectedNPSRatingAndContinued;
        public event System.EventHandler UserClickedNotNow;
        /// <summary>
        /// Rating-detail lists are raised through an object-typed handler, so subscribers must cast
        /// the argument back to List&lt;NPSOptions&gt;.
        /// </summary>
        public event System.EventHandler<object> UserCheckedNPSRatingDetailsAndContinued;
        public event System.EventHandler<object> GoBackToNPSRatingDialog;
        public event System.EventHandler<string> GoBackToNPSRatingDetailsDialog;
        public event System.EventHandler NPSFlowCompleted;
        /// <summary>
        /// Carries the free text passed to RaiseUserSubmittedNPSAnswers unchanged, whatever string
        /// the caller gives.
        /// </summary>
        public event System.EventHandler<string> UserSubmittedNPSAnswers;

        public void RaiseUserSelectedNPSRatingAndContinued(int rating)
        {
            UserSelectedNPSRatingAndContinued?.Invoke(this, rating);
        }

        public void RaiseUserClickedNotNow()
        {
            UserClickedNotNow?.Invoke(this, System.EventArgs.Empty);
        }

        public void RaiseUserCheckedNPSRatingDetailsAndContinued(List<NPSOptions> ratingDetails)
        {
            UserCheckedNPSRatingDetailsAndContinued?.Invoke(this, ratingDetails);
        }

        public void RaiseGoBackToNPSRatingDialog(List<NPSOptions> ratingDetails)
        {
            GoBackToNPSRatingDialog?.Invoke(this, ratingDetails);
        }

        public void RaiseGoBackToNPSRatingDetailsDialog(string npsFreeText)
        {
            GoBackToNPSRatingDetailsDialog?.Invoke(this, npsFreeText);
        }

        public void RaiseNPSFlowCompleted()
        {
            NPSFlowCompleted?.Invoke(this, System.EventArgs.Empty);
        }

        public void RaiseUserSubmittedNPSAnswers(string npsFreeText)
        {
            UserSubmittedNPSAnswers?.Invoke(this, npsFreeText);
        }
    }
}
