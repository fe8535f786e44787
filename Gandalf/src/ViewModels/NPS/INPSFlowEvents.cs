/*
 * Contract pairing each event of a multi-step NPS dialog flow with a Raise method that fires it.
 * It carries a chosen rating, chosen details, free text, steps back, "not now" and completion.
 * Details are passed in as List<NPSOptions>, but their events carry object, so handlers must cast
 * the argument back to use it.
 */
using System.Collections.Generic;
using Gandalf.Managers.StartupManager.Rules;

namespace Gandalf.ViewModels.NPS
{
    public interface INPSFlowEvents
    {
        event System.EventHandler<int> UserSelectedNPSRatingAndContinued;
        event System.EventHandler UserClickedNotNow;
        event System.EventHandler<object> UserCheckedNPSRatingDetailsAndContinued;
        event System.EventHandler<object> GoBackToNPSRatingDialog;
        event System.EventHandler<string> GoBackToNPSRatingDetailsDialog;
        event System.EventHandler NPSFlowCompleted;
        event System.EventHandler<string> UserSubmittedNPSAnswers;
        void RaiseUserSelectedNPSRatingAndContinued(int rating);
        void RaiseUserClickedNotNow();
        void RaiseUserCheckedNPSRatingDetailsAndContinued(List<NPSOptions> ratingDetails);
        void RaiseGoBackToNPSRatingDialog(List<NPSOptions> ratingDetails);
        void RaiseGoBackToNPSRatingDetailsDialog(string npsFreeText);
        void RaiseNPSFlowCompleted();
        void RaiseUserSubmittedNPSAnswers(string npsFreeText);
    }
}
