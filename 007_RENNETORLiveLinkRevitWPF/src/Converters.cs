/*
 * Value converters of the settings grid: category ids and room unique ids are shown by their names,
 * taken from the tables ConfigurationSettingsViewModel fills when it loads; rows are grouped under
 * their category's name. The preferences' "use highest version" box shows the opposite of
 * SelectLiveLinkVersion.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;

namespace RENNETOR.LiveLink.Revit.WPF
{
    public class CategoryIdNameConverter : IValueConverter
    {
        /// <summary>
        /// Static, so every instance reads the same table, including the one CategoryRowsGrouper
        /// creates for itself. Until the table is filled, every lookup misses and ids pass through
        /// as numbers.
        /// </summary>
        public static Dictionary<int, string> CategoryIdNameDictionary { get; set; } = new Dictionary<int, string>();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string name;
            // Only a boxed int found in the table is replaced by its name. Anything else is
            // returned unchanged: a null, a non-int, or an id missing from the table. For example,
            // 42 with no entry still shows as 42.
            if (value is int && CategoryIdNameDictionary.TryGetValue((int)value, out name))
            {
                return name;
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The grid only displays these names, so the converter is one-way and writing back is
            // refused.
            throw new NotSupportedException();
        }
    }

    public class CategoryRowsGrouper : IValueConverter
    {
        /// <summary>
        /// A private converter instance. It still sees the names the grid uses, because
        /// CategoryIdNameDictionary is static.
        /// </summary>
        readonly CategoryIdNameConverter categoryIdNameConverter = new CategoryIdNameConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Group headers get exactly the text the category column shows for the same id.
            return categoryIdNameConverter.Convert(value, targetType, parameter, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class RoomIdNameConverter : IValueConverter
    {
        public static Dictionary<string, string> RoomIdNameDictionary { get; set; } = new Dictionary<string, string>();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string name;
            var roomId = value as string;
            // The "as string" cast yields null for a value that is not a string. Such values, and
            // unique ids with no entry, come back unchanged.
            if (roomId != null && RoomIdNameDictionary.TryGetValue(roomId, out name))
            {
                return name;
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class InverseBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Expects a bool. The cast throws for null or any other type.
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Negating on the way back too lets a two-way binding store the opposite of what the
            // box shows.
            return !(bool)value;
        }
    }
}
