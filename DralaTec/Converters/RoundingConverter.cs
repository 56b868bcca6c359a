/*
 * Rounds a bound decimal for display to a number of places given as the parameter, two by default,
 * and parses edited text back into a decimal.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DralaTec.Converters
{
    public class RoundingConverter : IValueConverter
    {
        public static RoundingConverter Instance = new RoundingConverter();

        private RoundingConverter() { }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var data = (decimal?)value;
            // The parameter must be a boxed int, since a cast from any other type, text included,
            // throws InvalidCastException.
            var digits = (int)(parameter ?? 2);

            if (data.HasValue)
            {
                // Midpoints round away from zero, so 2.345 with two places becomes 2.35 and -2.345
                // becomes -2.35.
                return Math.Round(data.Value, digits, MidpointRounding.AwayFromZero);
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var data = (string)value;
            if (!string.IsNullOrEmpty(data))
            {
                // Non-numeric text makes decimal.Parse throw FormatException.
                return decimal.Parse(data);
            }

            // Null or empty input (a cleared field) comes back as no number.
            return null;
        }
    }
}
