/*
 * Base state for the menu entries: where a tap goes (DestinationViewModelType and
 * ParameterValues), whether the user disabled the entry, its texts and left and right icons, and
 * light theme colours set at construction. Setting Text builds the TextModel label, and setting an
 * image name builds the matching IconViewModel, so callers set plain values while views bind to
 * the derived objects. MenuViewModel reads the destination, the parameters and UserDisabled to
 * decide what a tap does, and matches items by Text.
 */
#pragma warning disable CS1591
using System;
using Gandalf.Classes;
using Gandalf.ViewModels;
using Gandalf.ViewModels.Common;

namespace Gandalf
{
    /// <summary>
    /// The simplest version of a menu item.
    /// </summary>
    public class MenuSimpleItemViewModel : GNViewModel
    {
        /// <summary>
        /// Both arguments may be null; MenuViewModel does not navigate for an item with a null
        /// destination.
        /// </summary>
        public MenuSimpleItemViewModel(Type destinationViewModelType = null, object parameterValues = null)
        {
            DestinationViewModelType = destinationViewModelType;
            ParameterValues = parameterValues;

            BackgroundColor = SharedThemeManager.LightTheme.Background;
            DividerColor = SharedThemeManager.LightTheme.Brand;
        }

        /// <summary>
        /// The type of View Model
        /// </summary>
        public Type DestinationViewModelType { get; set; }

        private bool userDisabled;
        public bool UserDisabled {
            get { return userDisabled; }
            set {
                // SetProperty raises only on a real change; MenuViewModel.CanClickItem refuses
                // taps on items where this is true.
                SetProperty(ref userDisabled, value);
            }
        }

        /// <summary>
        /// An object containing the parameters for the View Model
        /// </summary>
        public object ParameterValues { get; set; }

        #region Public Properties

        private StringsIds text;

        /// <summary>
        /// The text content of the menu item
        /// </summary>
        public StringsIds Text {
            get { return text; }
            set {
                // A new LabelViewModel with the body-left font is built for each distinct value,
                // so TextModel stays null until Text first changes.
                if (!value.Equals(text)) {
                    text = value;
                    RaisePropertyChanged("Text");
                    TextModel = new LabelViewModel
                    {
                        Text = value,
                        FontStyle = SharedThemeManager.LightTheme.FontStyles.BodyLeft
                    };
                }
            }
        }

        private LabelViewModel textModel;
        public LabelViewModel TextModel {
            get { return textModel; }
            // The setter is private, so TextModel only changes through Text.
            private set {
                textModel = value;
                RaisePropertyChanged("TextModel");
            }
        }

        private StringsIds secondaryText;

        /// <summary>
        /// For menu items with accessory type as Navigation and DetailButton
        /// </summary>
        public StringsIds SecondaryText {
            get { return secondaryText; }
            set {
                if (!value.Equals(secondaryText)) {
                    secondaryText = value;
                    RaisePropertyChanged("SecondaryText");
                }
            }
        }

        private string imageSource;
        public string ImageSource {
            get { return imageSource; }
            set {
                if (value != imageSource) {
                    imageSource = value;
                    RaisePropertyChanged("ImageSource");
                    // A null name clears Icon, and any other name builds an icon in the theme
                    // element colour; setting Icon directly leaves ImageSource as it was.
                    if (value == null) {
                        Icon = null;
                    } else {
                        this.Icon = new IconViewModel { IconName = value, NormalColor = SharedThemeManager.LightTheme.Element };
                    }
                    
                }
            }
        }

        private string imageSourceRight;
        public string ImageSourceRight {
            get { return imageSourceRight; }
            set {
                if (value != imageSourceRight) {
                    imageSourceRight = value;
                    RaisePropertyChanged("ImageSourceRight");
                    // Same pairing as ImageSource, applied to the right-hand icon.
                    if (value == null) {
                        IconRight = null;
                    } else {
                        this.IconRight = new IconViewModel { IconName = value, NormalColor = SharedThemeManager.LightTheme.Element };
                    }

                }
            }
        }

        /// <summary>
        /// Image for the menu item, positioned on the left, rendered in element color (could be the menu item tile)
        /// </summary>
        private IconViewModel icon;
        public IconViewModel Icon {
            get => icon;
            set {
                icon = value;
                RaisePropertyChanged(nameof(Icon));
            }
        }

        private IconViewModel iconRight;
        public IconViewModel IconRight {
            get => iconRight;
            set {
                iconRight = value;
                RaisePropertyChanged(nameof(IconRight));
            }
        }

        private PelnoDor backgroundColor;

        /// <summary>
        /// The background color of the menu item
        /// </summary>
        public PelnoDor BackgroundColor {
            get { return backgroundColor; }
            set {
                // Raises on every set, even when the colour is unchanged.
                backgroundColor = value;
                RaisePropertyChanged("BackgroundColor");
            }
        }

        private PelnoDor dividerColor;

        /// <summary>
        /// The divider color for the menu item
        /// </summary>
        public PelnoDor DividerColor {
            get { return dividerColor; }
            set {
                dividerColor = value;
                RaisePropertyChanged("DividerColor");
            }
        }

        /// <summary>
        /// The accessory type.
        /// Used Only in ItemsControl based menus
        /// </summary>
        private MenuItemAccessoryType accessoryType;
        public MenuItemAccessoryType AccessoryType {
            get { return accessoryType; }
            set {
                // Compared through SetProperty, so setting the same type raises nothing.
                SetProperty(ref accessoryType, value);
            }
        }

        #endregion
    }
}
