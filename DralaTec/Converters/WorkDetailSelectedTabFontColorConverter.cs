/*
 * Returns a fixed highlight color when the bound value's text equals the parameter's text, and
 * black otherwise.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DralaTec.Converters
{
    public class WorkDetailSelectedTabFontColorConverter : IValueConverter
    {
        public static WorkDetailSelectedTabFontColorConverter Instance = new WorkDetailSelectedTabFontColorConverter();

        private WorkDetailSelectedTabFontColorConverter() { }

        static Color Selected = Color.FromHex("#EF7C00");
        static Color Unselected = Color.Black;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var valueToCompare = value?.ToString();
            var parameterToCompare = parameter?.ToString();

            // Both sides are compared as text, so a boxed 1 equals the parameter "1"; when both
            // are null they match and give the highlight color.
            return (valueToCompare == parameterToCompare) ? Selected : Unselected;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
