/*
 * Turns an available width into a header width that is 27 smaller. Example: 100 becomes 73, and
 * any value below 27 becomes NaN, which WPF treats as an automatic width.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace IxteTia.Controls
{
    public class SectionHeaderWidthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed double, otherwise the casts throw.
            return (double)value < 27 ? double.NaN : (double)value - 27;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Always returns 0, whatever value comes back.
            return 0;
        }
    }
}
