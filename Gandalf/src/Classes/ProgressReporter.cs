using System;
using CyveZo.App.Common.Extensions;

namespace Gandalf.Classes
{
    /// <summary>
    /// A Progress class that raises ProgressChanged whenever progress is reported.
    /// </summary>
    public sealed class ProgressReporter<T> : IProgress<T>
    {
        /// <summary>
        /// Handlers receive only the sender; they read the value from Progress.
        /// </summary>
        public event EventHandler ProgressChanged;
        private void OnProgressChanged()
        {
            ProgressChanged.Raise(this);
        }

        public T Progress { get; private set; }

        /// <summary>
        /// Progress is set before the event fires, so handlers reading Progress see the reported
        /// value.
        /// </summary>
        public void Report(T value)
        {
            Progress = value;
            OnProgressChanged();
        }
    }
}
