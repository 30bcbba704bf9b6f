/*
 * Adds two to a numeric binding value, for example a font size, so that bound text renders
 * slightly larger; converting back is not supported.
 */
using System;
using System.Windows.Data;


namespace IxteTia
{
  public class ErrorFontSize : IValueConverter
  {
    public object Convert(object value,
                          Type targetType,
                          object parameter,
                          System.Globalization.CultureInfo culture)
    {
      // The value must be a boxed double, or the unboxing cast throws; for example, 12.0 becomes
      // 14.0.
      return (double)value + 2.0;
    }

    public object ConvertBack(object value,
                          Type targetType,
                          object parameter,
                          System.Globalization.CultureInfo culture)
    {
      return null;
    }
  }
}
