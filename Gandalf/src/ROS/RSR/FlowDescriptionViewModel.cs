/*
 * Describes the steps of the flow as a page element made of three help labels and five step
 * illustrations. The labels use the light theme's centered caption style. The icons use the light
 * theme's element color, and the tint and background colors also come from the light theme. The
 * parameterless constructor supplies the three step-help strings.
 */
using Gandalf.Classes;
using Gandalf.NavigationFlow;
using Gandalf.ROS.Common;
using Gandalf.ViewModels.Common;
using Gandalf.ViewModels.Common.Pages;
using Microsoft.Extensions.Logging;

namespace Gandalf.ROS.RSR
{
    [NavigationFlow(isSequence:true)]
    public class FlowDescriptionViewModel : PageElementViewModel
    {
        public FlowDescriptionViewModel()
          : this(new StringsIds(nameof(Resources.Strings.ROSNewRsrLabelStep1Help)), new StringsIds(nameof(Resources.Strings.ROSNewRsrLabelStep2Help)), new StringsIds(nameof(Resources.Strings.ROSNewRsrLabelStep3Help)))
        {
        }

        /// <summary>
        /// The brand color is read once, when the instance is created.
        /// </summary>
        public PelnoDor GraphicsTintColor { get; set; } = SharedThemeManager.LightTheme.Brand;

        public IconViewModel Step1Icon { get; set; } = CreateStepIcon("ros_entry_illustration_1_m");
        public IconViewModel Step2Icon { get; set; } = CreateStepIcon("ros_entry_illustration_2_m");
        public IconViewModel Step3Icon { get; set; } = CreateStepIcon("ros_entry_illustration_4_m");
        public IconViewModel Step4Icon { get; set; } = CreateStepIcon("ros_entry_illustration_5_m");
        public IconViewModel Step5Icon { get; set; } = CreateStepIcon("ros_entry_illustration_6_m");

        public PelnoDor BackgroundColor { get; set; } = SharedThemeManager.LightTheme.Background;

        /// <summary>
        /// Property initializers such as the step icons and colors run before this body, so only
        /// the help labels are set here.
        /// </summary>
        public FlowDescriptionViewModel(StringsIds helpText1, StringsIds helpText2, StringsIds helpText3)
        {
            HelpText1 = CreateHelpText(helpText1);
            HelpText2 = CreateHelpText(helpText2);
            HelpText3 = CreateHelpText(helpText3);
        }

        public LabelViewModel HelpText1 { get; set; }

        public LabelViewModel HelpText2 { get; set; }

        public LabelViewModel HelpText3 { get; set; }

        /// <summary>
        /// Every help label gets the same centered caption style. Only the text varies.
        /// </summary>
        private static LabelViewModel CreateHelpText(StringsIds text)
        {
            return new LabelViewModel()
            {
                Text = text,
                FontStyle = SharedThemeManager.LightTheme.FontStyles.CaptionCentered
            };
        }

        /// <summary>
        /// Every step icon uses the light theme's element color as its normal color.
        /// </summary>
        private static IconViewModel CreateStepIcon(string imageName)
        {
            return new IconViewModel()
            {
                IconName = imageName,
                NormalColor = SharedThemeManager.LightTheme.Element
            };
        }
    }
}
