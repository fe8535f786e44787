/*
 * Base for per-flow navigation state items keyed by a Guid. It holds the launching view models and
 * step counters, raises Closed when HandleFlowClosed is called, and on disposal drops the Closed
 * subscribers and the launcher.
 */
using System;
using Gandalf.Classes;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using CyveZo.App.Common.Extensions;

namespace Gandalf.ViewModels.Common.Pages
{
    /// <summary>
    /// With OptIn, only members marked JsonProperty are serialized; here that is just Id.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public abstract class PageViewModelNavigationStateBase : INavigationStateManagerItem<Guid>, IDisposable
    {
        public event EventHandler Closed;

        private void OnClosed()
        {
            Closed.Raise(this);
        }


        public IMvxViewModel Launcher { get; set; }

        public IMvxViewModel LauncherParent { get; set; }

        public int NumberOfSteps { get; set; }

        public int CurrentStep { get; set; }

        [JsonProperty]
        public Guid Id { get; set; }

        public void HandleFlowClosed()
        {
            OnClosed();
        }

        #region IDisposable implementation

        public void Dispose()
        {
            // The finalizer is suppressed first, then Dispose(true) clears the managed references.
            // Dispose(false), called from the finalizer, does nothing in this class.
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.Closed = null;
                this.Launcher = null;
            }
        }

        ~PageViewModelNavigationStateBase()
        {
            Dispose(false);
        }

        #endregion
    }
}
