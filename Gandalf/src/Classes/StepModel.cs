/*
 * Describes one step in a bulleted list: a text bullet or an image bullet beside a text label.
 * Each factory fills one kind of bullet and leaves the other null. Both factories style the text
 * from the light theme's fonts.
 */
using Gandalf.ViewModels.Common;

namespace Gandalf.Classes
{
    public class StepModel
    {
        public LabelViewModel BulletLabel { get; set; }
        public string BulletImageSource { get; set; }
        public LabelViewModel Text { get; set; }

        public StepModel()
        {
        }

        /// <summary>
        /// Missing styles fall back to the light theme's pairing-flow bullet fonts. The bullet text
        /// gets no test id, and a null text leaves the text label's Text null.
        /// </summary>
        public static StepModel CreateStepModelWithLabel(
			string bulletText, 
			StringsIds text = null, 
			FontStyle? bulletStyle = null, 
			FontStyle? textStyle = null)
        {
	        bulletStyle ??= SharedThemeManager.LightTheme.FontStyles.PairingFlowBullet;
	        textStyle ??= SharedThemeManager.LightTheme.FontStyles.PairingFlowBulletText;

            return new StepModel
                {
                    BulletLabel = new LabelViewModel
                        {
                            FontStyle = bulletStyle.Value, 
                            Text = new StringsIds(null, bulletText)
                        }, 
                    Text = new LabelViewModel
                        {
                            FontStyle = textStyle.Value, 
                            Text = text
                        }
                };
        }

        public static StepModel CreateStepModelWithImage(string imageSource, StringsIds text)
        {
            return new StepModel
                {
                    BulletImageSource = imageSource, 
                    Text = new LabelViewModel
                        {
                            FontStyle = SharedThemeManager.LightTheme.FontStyles.PairingFlowBulletText, 
                            Text = text
                        }
                };
        }
    }
}
