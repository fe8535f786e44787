/*
 * Holds the parent details view model, an apply command, texts, a received date, icon settings and
 * light-theme colors and fonts for an apply section; it only stores values and has no behavior.
 */
using System;
using MvvmCross.Commands;

namespace Gandalf.ROS
{
    public class ROSDetailsApplyViewModel
    {
        public RFTDetailsViewModel ParentModel { get; set; }

        public IMvxCommand? ApplyCommand { get; set; }

        public string ApplyTitle { get; set; }
        public FontStyle TitleStyle { get; set; } = SharedThemeManager.LightTheme.FontStyles.ToolbarItemActionActiveLeft;
        public FontStyle SubTitleStyle { get; set; } = SharedThemeManager.LightTheme.FontStyles.BodyLeft;

        /// <summary>
        /// Gets or sets the received date.
        /// </summary>
        /// <value>
        /// The received date.
        /// </value>
        public DateTimeOffset ReceivedDate { get; set; }

        public PelnoDor ButtonBackgroundColor { get; set; } = SharedThemeManager.LightTheme.Background3;
        public FontStyle ButtonTitleStyle { get; set; } = SharedThemeManager.LightTheme.FontStyles.Button1;
        public PelnoDor SeparatorLineColor { get; set; }= SharedThemeManager.LightTheme.Background3;

        public string Title { get; set; }
        public PelnoDor IconColor { get; set; }
        public string IconName { get; set; }

        /// <summary>
        /// Only the parent is set here; the string properties and IconColor stay at their defaults
        /// until assigned.
        /// </summary>
        public ROSDetailsApplyViewModel(RFTDetailsViewModel parentModel)
        {
            ParentModel = parentModel;
        }
    }
}
