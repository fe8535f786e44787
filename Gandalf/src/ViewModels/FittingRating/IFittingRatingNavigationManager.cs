/*
 * Contract for stepping through a fitting rating flow. It holds the current page type, the rating
 * being edited, a submit state and the caller, moves on with GoToNextState and starts over with
 * ResetState.
 */
using System;
using CyveZo.App.Common.Extensions;
using CyveZo.XPlatform.CloudCommonData;
using CyveZo.XPlatform.CloudCommonData.Models;
using Gandalf.ViewModels.Common;

namespace Gandalf.ViewModels.FittingRating
{
    public interface IFittingRatingNavigationManager
    {
        Type CurrentPage { get; }
        RemoteFineTuningRatingsModel CurrentRating { get; set; }
        SubmitStateEnum SubmitStateEnum { get; set; }
        event EventHandler ChoiceSelected;
        string Caller { get; set; }
        void GoToNextState();
        void ResetState();
    }
}
