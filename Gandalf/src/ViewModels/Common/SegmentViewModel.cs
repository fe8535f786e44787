/*
 * Holds a segment's title and badge text, and raises BadgeChanged after every Badge assignment.
 */
using System;
using Gandalf.Classes;
using MvvmCross.ViewModels;
using CyveZo.App.Common.Extensions;

namespace Gandalf.ViewModels.Common
{
    public class SegmentViewModel : MvxViewModel
    {
        private StringsIds title;
        private StringsIds badge;

        public event EventHandler BadgeChanged;

        public SegmentViewModel(StringsIds title = null, StringsIds badge = null)
        {
            // A null argument becomes an empty StringsIds, so Title and Badge start non-null.
            this.title = title != null ? this.title = title : new StringsIds();
            this.badge = badge != null ? this.badge = badge : new StringsIds();
        }

        public StringsIds Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }
        public StringsIds Badge
        {
            get { return badge; }
            set
            {
                SetProperty(ref badge, value);
                // Raised even when SetProperty found the value unchanged.
                BadgeChanged.Raise(this);
            }
        }
    }
}
