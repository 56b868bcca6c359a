/*
 * Returns whether the text form of the bound value equals the text form of the converter
 * parameter.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DralaTec.Converters
{
    public class StringEqualityConverter : IValueConverter
    {
        public static StringEqualityConverter Instance = new StringEqualityConverter();

        private StringEqualityConverter() { }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // ToString on both sides lets a boxed 2 equal the parameter "2"; when both are null
            // the == test gives true, and the match is exact and case-sensitive.
            var valueToCompare = value?.ToString();
            var parameterToCompare = parameter?.ToString();

            return (valueToCompare == parameterToCompare);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
