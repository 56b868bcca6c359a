/*
 * Gives full opacity when the bound value reads as true, and a faded opacity otherwise, taken from
 * the parameter or defaulting to 0.75.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DralaTec.Converters
{
    public class PageIsEditableToOpacityConverter : IValueConverter
    {
        public static PageIsEditableToOpacityConverter Instance = new PageIsEditableToOpacityConverter();

        private PageIsEditableToOpacityConverter() { }

        static double Clear = 1.0;
        static double Fade = 0.75;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // bool.Parse accepts "True" or "false" in any case; a null value or other text throws,
            // so the bound value must be a bool or such text.
            var isEditable = bool.Parse(value?.ToString());
            // A blank parameter selects the 0.75 default; otherwise it must parse as a double,
            // e.g. false with "0.5" gives 0.5.
            var opacity = string.IsNullOrEmpty(parameter?.ToString()) ? Fade : double.Parse(parameter?.ToString());

            return isEditable ? Clear : opacity;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
