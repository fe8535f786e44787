/*
 * Carries a pair of segment indexes, one selected and one deselected, as event data for a
 * segmented control's selection change.
 */
using System;

namespace Gandalf.Droid.Shared.ViewControls.SegmentedControl
{
    public class SegmentSelectionEventArgs : EventArgs
    {
        int segmentSelected;
        int segmentDeselected;

        public int SegmentSelected
        {
            get { return segmentSelected; }
            set
            {
                // A value of -1 is ignored and the previous index is kept, so a new instance
                // reports 0 until a real index is assigned.
                if (value != -1)
                    segmentSelected = value;
            }
        }

        public int SegmentDeselected
        {
            get { return segmentDeselected; }
            set
            {
                if (value != -1)
                    segmentDeselected = value;
            }
        }

        public SegmentSelectionEventArgs() : base()
        {
        }
    }
}
