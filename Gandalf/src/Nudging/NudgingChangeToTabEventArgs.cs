/*
 * Event data carrying one tab index, fixed at construction.
 */
using System;

namespace Gandalf.Nudging
{
    public class NudgingChangeToTabEventArgs : EventArgs
    {
        public NudgingChangeToTabEventArgs(int tab)
        {
            Tab = tab;
        }

        public int Tab { get; }
    }
}
