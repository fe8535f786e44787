/*
 * Selector element naming a video; each change of the name is also copied into UITestID, and it
 * sets up no theme colours.
 */
namespace Gandalf.ViewModels.Common
{
    public class VideoViewModel : UISelectorViewModel
    {
        private string _videoName;

        public string VideoName
        {
            set
            {
                if (SetProperty(ref _videoName, value))
                    UITestID = value;
            }

            get { return _videoName; }
        }

        internal override void SetupColors()
        {
        }
    }
}
