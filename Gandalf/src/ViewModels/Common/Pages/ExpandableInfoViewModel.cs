/*
 * Models a collapsible element with a toggle label, an arrow icon that follows the state, and
 * detail elements that appear as children only while expanded. The command flips IsExpanded. The
 * IsExpanded setter announces the icon change, then copies DetailsElements into ChildElements or
 * empties ChildElements again.
 */
using Gandalf.ROS.Common;
using Gandalf.Classes;
using MvvmCross.Commands;

namespace Gandalf.ViewModels.Common.Pages
{
    public class ExpandableInfoViewModel : PageElementViewModel
    {
        public LabelViewModel ToggleItemLabel { 
            get => toggleItemLabel; 
            set => SetProperty(ref toggleItemLabel, value);
        }
        private LabelViewModel toggleItemLabel = CreateDefaultToggleItemLabel();
        private static LabelViewModel CreateDefaultToggleItemLabel()
        {
            // The style comes from the shared light theme, and its line spacing is set to zero
            // before the label uses it.
            var expandableItemTextStyle = SharedThemeManager.LightTheme.FontStyles.BodyRight;
            expandableItemTextStyle.LineSpace = 0f;
            return new LabelViewModel { FontStyle = expandableItemTextStyle, Text = new StringsIds("RFUmoreInfoButtonText") };
        }

        private PageElementViewModel[] detailsElements;
        public PageElementViewModel[] DetailsElements { 
            // Null is reported as an empty array, so expanding with no details adds no children.
            get => detailsElements ?? new PageElementViewModel[] { };
            set => SetProperty(ref detailsElements, value); 
        }

        public IconViewModel CollapsedIcon { 
            get => collapsedIcon; 
            set => SetProperty(ref collapsedIcon, value);
        }
        private IconViewModel collapsedIcon = CreateDefaultCollapsedIcon();
        private static IconViewModel CreateDefaultCollapsedIcon()
        {
            return RosStylingHelper.CreateTintedIcon("icon_arrow_right_s");
        }
        

        public IconViewModel ExpandedIcon { 
            get => expandedIcon; 
            set => SetProperty(ref expandedIcon, value);
        }
        private IconViewModel expandedIcon = CreateDefaultExpandedIcon();
        private static IconViewModel CreateDefaultExpandedIcon()
        {
            return RosStylingHelper.CreateTintedIcon("icon_arrow_down_s");
        }

        private bool isExpanded = false;

        public bool IsExpanded
        {
            get => isExpanded;
            set
            {
                // Runs only when the value really changes, so repeated sets do not add the details
                // twice.
                if (SetProperty(ref isExpanded, value))
                {
                    RaisePropertyChanged(nameof(CurrentIcon));

                    if (value)
                    {
                        foreach (var e in DetailsElements)
                        {
                            ChildElements.Add(e);
                        }
                    }
                    else
                    {
                        // Children are removed one at a time from the end rather than cleared,
                        // because the base class throws on any collection change other than Add or
                        // Remove. This removes every child, including ones not taken from
                        // DetailsElements.
                        for (int i = ChildElements.Count - 1; i >= 0; i--)
                        {
                            ChildElements.RemoveAt(i);
                        }
                    }
                }
            }
        }

        public ExpandableInfoViewModel() : base()
        {
            
            this.ExpandCollapsCommand = new MvxCommand(() => {
                this.IsExpanded = !this.IsExpanded;
            });
        }



        public IMvxCommand ExpandCollapsCommand { get; }

        /// <summary>
        /// Depends on isExpanded, which is why the IsExpanded setter raises a change for this
        /// property.
        /// </summary>
        public IconViewModel CurrentIcon
        {
            get {
                if (isExpanded)
                {
                    return ExpandedIcon;
                }
                return CollapsedIcon;
            }
        }

   }

   

}
