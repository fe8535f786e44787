/*
 * Contract holding a chosen score and capped free text, plus flow events, an enabled check, rating
 * options, a dialog, a reset and the flow start.
 */
using Gandalf.Managers.StartupManager.Rules;
using Gandalf.ViewModels.NPS;
using CyveZo.App.Model;
using System.Collections.Generic;
using System.Reflection.Metadata;
using System.Threading.Tasks;

namespace Gandalf.Managers.NPSManager
{
    public interface INPSManager
    {
        int SelectedScore { get; set; }

        string NPSFreeText { get; set; }

        bool HasHighNPS { get; }

        INPSFlowEvents NPSFlowEvents { get; }

        bool IsNPSEnabled { get; }

        int FreeTextCharLimit { get; }

        bool CanStartNPSFlow();

        List<NPSOptions> GetRatingDetailsList();

        Task ShowNPSDialogAsync();

        void ResetNPSValues();

        /// <summary>
        /// The result is itself a task, so callers await twice to observe the inner work finishing.
        /// </summary>
        Task<Task> StartNPSFlow();
    }
}
