/*
 * Binding converter that picks the connector icon drawn between connection steps from a connection
 * status.
 */
using System;
using System.Globalization;
using Gandalf.ConnectionProgress;
using Gandalf.ViewModels;
using Gandalf.ViewModels.Common;

namespace Gandalf.Converters
{
    public class ConnectionLineFromConnectionStatusValueConverter : MvvmCross.Converters.MvxValueConverter<
                                                                    ConnectionStatus, IconViewModel>
    {
        protected override IconViewModel Convert(ConnectionStatus status, Type targetType, object parameter, CultureInfo culture)
        {
            // Every call returns a new IconViewModel, so bindings never share an icon instance.
            switch (status)
            {
                // Only success draws a solid line in the Element color and progress shows an
                // indeterminate spinner; failed, connecting and any other status all get the same
                // dotted line in the Brand color.
                case ConnectionStatus.ConnectionSucceeded: // Complete connection case
                    return new IconViewModel { IconName = "con_line_horizontal", NormalColor = SharedThemeManager.LightTheme.Element };

                case ConnectionStatus.ConnectionProgress:
                    return new IconViewModel { IconName = "progress_small", NormalColor = SharedThemeManager.LightTheme.Brand, IsIndeterminate = true };

                case ConnectionStatus.ConnectionFailed:
                    return new IconViewModel { IconName = "con_line_horizontal_dotted", NormalColor = SharedThemeManager.LightTheme.Brand };

                case ConnectionStatus.Connecting:
                    return new IconViewModel { IconName = "con_line_horizontal_dotted", NormalColor = SharedThemeManager.LightTheme.Brand };

                default:
                    return new IconViewModel { IconName = "con_line_horizontal_dotted", NormalColor = SharedThemeManager.LightTheme.Brand };
            }
        }
    }
}
