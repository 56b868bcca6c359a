/*
 * Colors a bound flag black when it is true and gray otherwise.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DralaTec.Converters
{
    public class SelectableToColorConverter : IValueConverter
    {
        public static SelectableToColorConverter Instance = new SelectableToColorConverter();

        private SelectableToColorConverter() { }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The as cast never throws: a non-bool value becomes null, so false, null and any
            // non-bool value all give gray.
            var isEnabled = value as bool?;
            if (isEnabled == true)
            {
                return Color.Black;
            }
            else
            {
                return Color.Gray;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
