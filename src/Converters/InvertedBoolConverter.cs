/*
 * Negates a bool in both binding directions, so one converter works for source-to-view and back;
 * any non-bool input, null included, yields false rather than an error.
 */
using System;

namespace TELTATRO.Mobile.Controls.Converters
{
    public class InvertedBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool b)
                return !b;

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool b)
                return !b;

            return false;
        }
    }
}
