/*
 * Holds display data for one nudge entry in an archive list: fixed light-theme colors and font, a
 * title taken from the tips menu text, and two dot icons, one of which is picked depending on
 * whether the nudge has been shown. Text, SatisfyActivated and both icons raise change
 * notifications when set, while Title notifies only after it already holds a value.
 */
using MvvmCross.ViewModels;
using Gandalf.Nudging;
using Gandalf.ViewModels.Common;
using Resources;

namespace Gandalf.ViewModels.Nudging
{
    public class NudgingArchiveMessageViewModel : MvxViewModel
    {
        private IconViewModel selectedIcon;
        private IconViewModel deSelectedIcon;
        private LabelViewModel text;
        private NudgeInformation nudgeInformation;

        public FontStyle NudingHeaderStyle { get; set; } = SharedThemeManager.LightTheme.FontStyles.BodyLeft;

        public NudgeInformation NudgeInfo
        {
            get { return nudgeInformation; }
            set { nudgeInformation = value; }
        }

        public PelnoDor BackgroundColor { get; set; } = SharedThemeManager.LightTheme.Background;

        public HeaderViewModel Header { get; set; }

        public LabelViewModel NudingHeader { get; set; }

        public LabelViewModel Text
        {
            get { return text; }
            set { text = value; RaisePropertyChanged("Text"); }
        }

        private string _Title;
        public string Title
        {
            get { return _Title; }
            set
            {
                // The first assignment, made by the constructor, stores the value without
                // notifying; later assignments notify only when the text differs, so setting the
                // same title twice raises nothing.
                if (_Title == null)
                {
                    _Title = value; return;
                }

                if (!_Title.Equals(value))
                {
                    _Title = value;
                    RaisePropertyChanged("Title");
                }
            }
        }

        private bool satisfyActivated;
        public bool SatisfyActivated
        {
            get { return satisfyActivated; }
            set
            {
                // Notifies on every set, even when the new value equals the old one.
                satisfyActivated = value; RaisePropertyChanged(()=>SatisfyActivated);
            }
        }

        /// <summary>
        /// NudgeInfo must be set before Icon is read; a nudge not yet shown gets the default dot
        /// and a shown one gets the selected dot.
        /// </summary>
        public IconViewModel Icon => !NudgeInfo.Shown ? DeSelectedIcon : SelectedIcon;

        public IconViewModel SelectedIcon
        {
            get { return selectedIcon; }
            set
            {
                selectedIcon = value;
                RaisePropertyChanged("SelectedIcon");
            }
        }

        public IconViewModel DeSelectedIcon
        {
            get { return deSelectedIcon; }
            set
            {
                deSelectedIcon = value;
                RaisePropertyChanged("DeSelectedIcon");
            }
        }

        public NudgingArchiveMessageViewModel()
        {
            Title = Strings.MyMenuNudgingTipsText;

            SelectedIcon = new IconViewModel
            {
                IconName = "icon_dot_nudge_selected2_s",
                NormalColor = SharedThemeManager.LightTheme.Element
            };

            DeSelectedIcon = new IconViewModel
            {
                IconName = "icon_dot_nudge_default_s",
                NormalColor = SharedThemeManager.LightTheme.Element
            };
        }
    }
}
