using System;
using System.Globalization;
using Xamarin.Forms;

namespace DralaTec.Converters
{
    public class IntNullOrZeroConverter : IValueConverter
    {
        public static IntNullOrZeroConverter Instance = new IntNullOrZeroConverter();

        private IntNullOrZeroConverter() { }

        /// <summary>
        /// True when there is no count or the count is 0, so "no records" texts show on an empty list.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var val = (int?)value;

            return val == null || val == 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
