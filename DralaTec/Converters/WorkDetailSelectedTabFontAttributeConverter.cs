/*
 * Returns bold text styling when the bound value's text equals the parameter's text, and normal
 * styling otherwise.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DralaTec.Converters
{
    public class WorkDetailSelectedTabFontAttributeConverter : IValueConverter
    {
        public static WorkDetailSelectedTabFontAttributeConverter Instance = new WorkDetailSelectedTabFontAttributeConverter();

        private WorkDetailSelectedTabFontAttributeConverter() { }

        static FontAttributes Bold = FontAttributes.Bold;
        static FontAttributes Unbold = FontAttributes.None;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var valueToCompare = value?.ToString();
            var parameterToCompare = parameter?.ToString();

            // Equality is ordinal and case-sensitive on the ToString results; when both the value
            // and the parameter are null they count as equal and give Bold.
            return (valueToCompare == parameterToCompare) ? Bold : Unbold;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
