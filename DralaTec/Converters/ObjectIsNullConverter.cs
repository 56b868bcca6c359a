using System;
using System.Globalization;
using Xamarin.Forms;

namespace DralaTec.Converters
{
    public class ObjectIsNullConverter : IValueConverter
    {
        public static ObjectIsNullConverter Instance = new ObjectIsNullConverter();

        private ObjectIsNullConverter() { }

        /// <summary>
        /// True when the value is null; the parameter "True" inverts it, so the result is true
        /// once there is a value.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var isNull = value == null;
            var invert = string.Equals(parameter?.ToString(), "True", StringComparison.OrdinalIgnoreCase);

            return invert ? !isNull : isNull;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
