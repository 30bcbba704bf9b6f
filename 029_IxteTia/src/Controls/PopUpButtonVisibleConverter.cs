/*
 * Shows the pop-up button only when the bound flag is true and collapses it otherwise; the value
 * must be a bool, or the cast throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace IxteTia.Controls
{
    public class PopUpButtonVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool isPopUpTableSupported = (bool)value;
            return isPopUpTableSupported ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
