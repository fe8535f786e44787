/*
 * Holds the bindable state of one selectable button: its title and up to three title lines, normal
 * and disabled colours, the selected, enabled and interactive flags, a value string, image names
 * and a click command. Every setter goes through SetProperty, so a change raises a property
 * notification only when the value actually differs.
 */
using System;
using Gandalf.Classes;
using MvvmCross;
using MvvmCross.ViewModels;
using MvvmCross.Commands;


namespace Gandalf.ViewModels.FineTuning
{
    public class TSGButtonViewModel : MvxViewModel
    {
        /// <summary>
        /// Splits the text on single spaces and fills the three line properties only if the title
        /// itself changed. For example, "Ocean waves on shore" gives "Ocean", "waves" and "on"; the
        /// fourth word is dropped. Missing words become empty strings, and two spaces in a row
        /// produce an empty line.
        /// </summary>
        public void SetTitleText(StringsIds title)
        {
            var breakdown = title.Text.Split(' ');

            if (SetProperty(ref this.title, title))
            {
                TitleLine1 = new StringsIds(title.UITestID, breakdown.Length > 0 ? breakdown[0] : "");
                TitleLine2 = new StringsIds(title.UITestID, breakdown.Length > 1 ? breakdown[1] : "");
                TitleLine3 = new StringsIds(title.UITestID, breakdown.Length > 2 ? breakdown[2] : "");
            }
        }

        bool interactiveMode = true;
        public bool Interactive
        {
            get { return interactiveMode; }
            set
            {
                SetProperty(ref interactiveMode, value);            
            }
        }

        PelnoDor normalColor;
        public PelnoDor NormalColor
        {
            get { return normalColor; }
            set
            {
                SetProperty(ref normalColor, value);
            }
        }

        PelnoDor disabledColor;
        public PelnoDor DisabledColor
        {
            get { return disabledColor; }
            set
            {
                SetProperty(ref disabledColor, value);
            }
        }

        StringsIds title;
        /// <summary>
        /// Setting Title directly does not refresh TitleLine1 to TitleLine3; only SetTitleText
        /// splits the text.
        /// </summary>
        public StringsIds Title
        {
            get { return title; }
            set
            {
                SetProperty(ref title, value);
            }
        }

        StringsIds titleLine1;
        public StringsIds TitleLine1
        {
            get { return titleLine1; }
            set
            {
                SetProperty(ref titleLine1, value);
            }
        }

        StringsIds titleLine2;
        public StringsIds TitleLine2
        {
            get { return titleLine2; }
            set
            {
                SetProperty(ref titleLine2, value);
            }
        }

        StringsIds titleLine3;
        public StringsIds TitleLine3
        {
            get { return titleLine3; }
            set
            {
                SetProperty(ref titleLine3, value);
            }
        }

        IMvxCommand clickCommand;
        public IMvxCommand Click
        {
            get { return clickCommand; }
            // Only code in the same assembly can assign the command.
            internal set
            {
                SetProperty(ref clickCommand, value);
            }
        }

        bool selected;
        public bool Selected
        {
            get { return selected; }
            set
            {
                SetProperty(ref selected, value);
            }
        }

        /// <summary>
        /// Defaults to false, so a new button stays disabled until Enabled is set. The button
        /// factories set it from their own enabled field.
        /// </summary>
        bool enabled;
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                SetProperty(ref enabled, value);
            }
        }

        string unifiedValue;
        public string Value
        {
            get { return unifiedValue; }
            set
            {
                SetProperty(ref unifiedValue, value);
            }
        }

        string backgroundImage;
        public string BackgroundImage
        {
            get { return backgroundImage; }
            set
            {
                SetProperty(ref backgroundImage, value);
            }
        }

        string iconName;
        public string IconName
        {
            get { return iconName; }
            set
            {
                SetProperty(ref iconName, value);
            }
        }

        /// <summary>
        /// Every button starts with the dark theme's brand and divider colours; object initializers
        /// may then override them.
        /// </summary>
        public TSGButtonViewModel()
        {
            this.DisabledColor = SharedThemeManager.DarkTheme.DividerSubtle;
            this.NormalColor = SharedThemeManager.DarkTheme.Brand;
        }
    }
}
