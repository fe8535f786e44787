/*
 * Arguments passed between consent pages: the shared flow id, the consent state, and an item index
 * used by the details page.
 */
using System;
using CyveZo.App.Model.Consent;

namespace Gandalf.Consent.ViewModels
{
    /// <summary>
    /// Page view model arguments.
    /// </summary>
    public class ConsentPageViewModelInitArguments
    {
        public Guid FlowId { get; set; }

        public string RfxId { get; set; }

        public ConsentState State { get; set; }

        public int Item { get; set; }
    }
}
