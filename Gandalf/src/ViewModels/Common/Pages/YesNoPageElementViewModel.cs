/*
 * Yes/no question element whose answer is a nullable bool: null means unanswered, false means No
 * and true means Yes. Setting the answer points the two dot icons at the shared selected or
 * deselected icon model, raises SelectedChanged and keeps navigation blocked until an answer
 * exists. IsSelected maps the selectable-element contract onto having any answer. The generic
 * subclass carries a value of its own alongside the question.
 */
using System;
using Gandalf.Classes;
using CyveZo.App.Common.Extensions;

namespace Gandalf.ViewModels.Common.Pages
{
    public class YesNoPageElementViewModel : PageElementViewModel, ISelectableItemPageElement
    {
        private static readonly PelnoDor DeselectedColor = SharedThemeManager.LightTheme.Element;
        private static readonly PelnoDor SelectedColor = SharedThemeManager.LightTheme.Brand;

        private const string DeselectedImageName = "icon_dot_nudge_default_s";
        private const string SelectedImageName = "icon_dot_nudge_selected2_s";


        private IconViewModel noImage;
        private IconViewModel yesImage;

        /// <summary>
        /// Two shared icon models. SelectedAnswer points NoImage and YesImage at one or the other.
        /// </summary>
        private IconViewModel deselectedImage;
        private IconViewModel selectedImage;

        private bool? selectedAnswer;
        private bool showLabels;
        private LabelViewModel noText;
        private LabelViewModel yesText;

        public event EventHandler SelectedChanged;

        private void OnSelectedChanged()
        {
            this.SelectedChanged.Raise(this, EventArgs.Empty);
        }

        /// <summary>
        /// True for either answer. Setting true forces Yes and setting false clears the answer;
        /// with the answer at No, setting IsSelected to true changes it to Yes.
        /// </summary>
        public bool IsSelected
        {
            get { return SelectedAnswer.HasValue; }
            set
            {
                if (value)
                {
                    this.SelectedAnswer = true;
                }
                else
                {
                    this.SelectedAnswer = null;
                }
            }
        }
        public bool ClearsSelectionOnSelect { get; set; }
        public object SelectedValue { get; set; }

        public PageElementViewModel PageElement
        {
            get { return this; }
        }

        /// <summary>
        /// Starts blocking but builds no label, icons or Yes/No texts. Only the text constructor
        /// builds them, so the icon models stay null here.
        /// </summary>
        public YesNoPageElementViewModel()
        {
            this.BlocksNavigation = true;
        }

        /// <summary>
        /// This constructor starts out blocking, so the element blocks until an
        /// answer is set.
        /// </summary>
        public YesNoPageElementViewModel(StringsIds text)
        {
            this.BlocksNavigation = true;
            Text = new LabelViewModel()
            {
                FontStyle = SharedThemeManager.LightTheme.FontStyles.BodyLeft,
                Text = text
            };

            this.deselectedImage = new IconViewModel { IconName = DeselectedImageName, NormalColor = DeselectedColor };
            this.selectedImage = new IconViewModel { IconName = SelectedImageName, NormalColor = SelectedColor };
            // Both answers start deselected to match the null answer.
            this.noImage = deselectedImage;
            this.yesImage = deselectedImage;


            this.NoText = new LabelViewModel
            {
                FontStyle = SharedThemeManager.LightTheme.FontStyles.HeaderCenter,
                Text = new StringsIds("ROSNewRsrLabelBeforeWeBeginLabelNo"),

            };
            this.YesText = new LabelViewModel
            {
                FontStyle = SharedThemeManager.LightTheme.FontStyles.HeaderCenter,
                Text = new StringsIds("ROSNewRsrLabelBeforeWeBeginLabelYes")

            };

        }

        /// <summary>
        /// Gets the text for this element.
        /// </summary>
        public LabelViewModel Text { get; set; }

        public IconViewModel NoImage
        {
            get { return noImage; }
            set
            {
                noImage = value;
                RaisePropertyChanged("NoImage");
            }
        }

        public IconViewModel YesImage
        {
            get { return yesImage; }
            set
            {
                yesImage = value;
                RaisePropertyChanged("YesImage");
            }
        }

        public bool? SelectedAnswer
        {
            get { return selectedAnswer; }
            set
            {
                // Assigning the current answer does nothing.
                if (value == selectedAnswer)
                {
                    return;
                }
                selectedAnswer = value;
                // Icons: null leaves both deselected, false selects No, and true selects Yes.
                if (!selectedAnswer.HasValue)
                {
                    NoImage = deselectedImage;
                    YesImage = deselectedImage;
                }
                else
                {
                    if (selectedAnswer.Value == false)
                    {
                        NoImage = selectedImage;
                        YesImage = deselectedImage;
                    }
                    else
                    {
                        NoImage = deselectedImage;
                        YesImage = selectedImage;
                    }
                }
                // SelectedChanged is raised before BlocksNavigation is updated, so its handlers
                // still see the old blocking state.
                this.OnSelectedChanged();
                // Blocks while unanswered; either answer unblocks.
                this.BlocksNavigation = !selectedAnswer.HasValue;
            }
        }


        /// <summary>
        /// ShowLabels, NoText and YesText raise a change on every assignment, even one that leaves
        /// the value unchanged.
        /// </summary>
        public bool ShowLabels
        {
            get { return showLabels; }
            set
            {
                showLabels = value;
                RaisePropertyChanged("ShowLabels");
            }
        }

        public LabelViewModel NoText
        {
            get { return noText; }
            set
            {
                noText = value;
                RaisePropertyChanged("NoText");
            }
        }

        public LabelViewModel YesText
        {
            get { return yesText; }
            set
            {
                yesText = value;
                RaisePropertyChanged("YesText");
            }
        }
    }

    /// <summary>
    /// Pairs the question with a typed Value. The parameterless constructor leaves Value at its
    /// default.
    /// </summary>
    public class YesNoPageElementViewModel<T> : YesNoPageElementViewModel
    {
        public YesNoPageElementViewModel() { }
        public YesNoPageElementViewModel(StringsIds text, T value) : base(text)
        {
            Value = value;
        }
        public T Value { get; set; }
    }
}
