/*
 * Gives true only for a string with at least one non-whitespace character; a non-string value is
 * treated like null and gives false, and converting back always throws.
 */
using System;

namespace TELTATRO.Mobile.Controls.Converters
{
    public class StringToBoolConverter : IValueConverter
    {
        public object Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            // Return true if string is NOT null or whitespace
            return !string.IsNullOrWhiteSpace(value as string);
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
