/*
 * Chooses a header's sort icon from two values: the column's index and a signed, one-based
 * sorted-column value whose sign gives the direction.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace IxteTia.Controls
{
    public class SortedColumnConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            BitmapSource sortIcon = null;
            // An index of -1 is treated as column 0.
            var column = (int)values[0];
            if (column == -1)
            {
                column = 0;
            }

            var sortedColumn = (int)values[1];
            // For example, a value of -3 means column 2 sorted downward, so column 2 gets the down
            // icon and every other column gets null.
            var currentColumn = Math.Abs(sortedColumn) - 1;
            if (currentColumn == column)
            {
                if (sortedColumn > 0)
                {
                    sortIcon = new BitmapImage(new Uri("../Images/SortOrder_Up.png", UriKind.Relative));
                }
                else
                {
                    sortIcon = new BitmapImage(new Uri("../Images/SortOrder_Down.png", UriKind.Relative));
                }
            }
            return sortIcon;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
