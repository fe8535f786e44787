/*
 * Event data holding one status string.
 */
using System;

namespace Gandalf.Location
{
    public class ErrorChangedEventArgs : EventArgs
    {
        public string Status { get; set; }
    }
}
