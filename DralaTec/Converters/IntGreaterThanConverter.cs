/*
 * Returns a bool telling whether a bound integer is greater than a number given as the converter
 * parameter, for use in triggers or visibility bindings.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DralaTec.Converters
{
    public class IntGreaterThanConverter : IValueConverter
    {
        public static IntGreaterThanConverter Instance = new IntGreaterThanConverter();

        private IntGreaterThanConverter() { }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int? comparand = null;

            // ToString lets both a text parameter and a boxed number parse; text that is not a
            // number leaves the comparand null, while an out-of-range number throws
            // OverflowException, which is not caught here.
            if (parameter != null)
            {
                try
                {
                    comparand = int.Parse(parameter.ToString());
                }
                catch (FormatException)
                {
                    comparand = null;
                }
            }

            var val = (int?)value;

            // Lifted nullable comparison: value 3 with parameter "2" gives true, but if either
            // side is null the result is false.
            return val > comparand;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
