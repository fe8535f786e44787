/*
 * A selectable grid cell with an icon, a label, row and column spans (default 1) and a horizontal
 * alignment (default Center). Its background is derived from IsSelected, choosing between the two
 * colors given to the constructor. The parameterless constructor uses PelnoDor.Empty for both
 * colors. Every setter raises its change even when the value is unchanged.
 */
using Gandalf.Classes;
using Gandalf.ROS.Common;

namespace Gandalf.ViewModels.Common.Pages
{
    public class OptionGridItemViewModel<T> : SelectableItemPageElementBase<T>
    {
        private PelnoDor selectedBackgroundColor;
        private PelnoDor normalBackgroundColor;
        private IconViewModel icon;
        private LabelViewModel text;

        public OptionGridItemViewModel() : this(PelnoDor.Empty, PelnoDor.Empty)
        {

        }

        private int columnSpan = 1;
        private int rowSpan = 1;
        private Alignment horizontalAlignment = Alignment.Center;

        /// <summary>
        /// The argument order is the selected color first, then the normal color.
        /// </summary>
        public OptionGridItemViewModel(PelnoDor selectedBackgroundColor, PelnoDor normalBackgroundColor)
        {
            this.normalBackgroundColor = normalBackgroundColor;
            this.selectedBackgroundColor = selectedBackgroundColor;
        }

        protected override void OnSelectedChanged()
        {
            base.OnSelectedChanged();
            // BackgroundColor has no backing field, so bindings learn of the new color only
            // through this notification after each selection change.
            RaisePropertyChanged(nameof(BackgroundColor));
        }

        /// <summary>
        /// Example: built with colors (A, B), the cell returns B while unselected and A once
        /// selected.
        /// </summary>
        public PelnoDor BackgroundColor
        {
            get
            {
                if(!IsSelected)
                {
                    return normalBackgroundColor;
                }

                return selectedBackgroundColor;
            }
        }

        public IconViewModel Icon
        {
            get => icon;
            set
            {
                icon = value;
                RaisePropertyChanged(nameof(Icon));
            }

        }

        public LabelViewModel Text
        {
            get => text;
            set
            {
                text = value;
                RaisePropertyChanged(nameof(Text));
            }
        }

        public int ColumnSpan
        {
            get => columnSpan;
            set
            {
                columnSpan = value;
                RaisePropertyChanged(nameof(ColumnSpan));
            }
        }

        public int RowSpan
        {
            get => rowSpan;
            set
            {
                rowSpan = value;
                RaisePropertyChanged(nameof(RowSpan));
            }
        }

        public Alignment HorizontalAlignment
        {
            get => horizontalAlignment;
            set
            {
                horizontalAlignment = value;
                RaisePropertyChanged(nameof(HorizontalAlignment));
            }
        }
    }
}
