using System;
using System.Globalization;
using DralaTec.Extensions;
using Xamarin.Forms;

namespace DralaTec.Converters
{
    public class StringToNonEmptyConverter : IValueConverter
    {
        public static StringToNonEmptyConverter Instance = new StringToNonEmptyConverter();

        private StringToNonEmptyConverter() { }

        /// <summary>
        /// Null or empty text is shown as "-", so an empty field still shows a value.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as string).ToNonEmptyString("-");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
