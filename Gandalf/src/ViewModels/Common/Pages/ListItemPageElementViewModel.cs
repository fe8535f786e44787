/*
 * A bulleted list item. The bullet, text and background take defaults from the styling helper, and
 * the spacing between bullet and text defaults to 8. Each property raises a change notification
 * through SetProperty.
 */
using Gandalf.Classes;
using Gandalf.ROS.Common;

namespace Gandalf.ViewModels.Common.Pages
{
    public class ListItemPageElementViewModel : PageElementViewModel
    {
        private LabelViewModel bullet = RosStylingHelper.CreateDefaultBullet();
        /// <summary>
        /// Starts as a message label built from a default-constructed StringsIds until Text is set.
        /// </summary>
        private LabelViewModel message = RosStylingHelper.CreateMessageLabel(new StringsIds());
        private PelnoDor backgroundColor = RosStylingHelper.MessageBackgroundColor;

        /// <summary>
        /// Bullet label
        /// </summary>
        public LabelViewModel Bullet
        {
            get => bullet;
            set => SetProperty(ref bullet, value);
        }

        /// <summary>
        /// Item text
        /// </summary>
        public LabelViewModel Text
        {
            get => message;
            set => SetProperty(ref message, value);
        }

        /// <summary>
        /// Background color for the cell
        /// </summary>
        public PelnoDor BackgroundColor
        {
            get => backgroundColor;
            set => SetProperty(ref backgroundColor, value);
        }

        private float textToBulletSpacing = 8;

        /// <summary>
        /// Text to Bullet cell spacing
        /// </summary>
        public float TextToBulletSpacing
        {
            get => textToBulletSpacing;
            set => SetProperty(ref textToBulletSpacing, value);
        }

        /// <summary>
        /// Only Text differs from a default instance, because the background is set to the same
        /// value the field already starts with.
        /// </summary>
        public static ListItemPageElementViewModel CreateDefaultWithText(StringsIds text)
        {
            return new ListItemPageElementViewModel {
                Text = RosStylingHelper.CreateMessageLabel(text),
                BackgroundColor = RosStylingHelper.MessageBackgroundColor
            };
        }
    }
}
