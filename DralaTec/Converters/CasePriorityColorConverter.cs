/*
 * Picks a display color for a case priority number in a Xamarin.Forms binding, using one shared
 * instance and four colors built once when the class loads.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using DralaTec.Enums;

namespace DralaTec.Converters
{
    public class CasePriorityColorConverter : IValueConverter
    {
        public static CasePriorityColorConverter Instance = new CasePriorityColorConverter();

        private CasePriorityColorConverter() { }

        static Color Green = Color.FromHex("#5cb85c");
        static Color Yellow = Color.FromHex("#f0ad4e");
        static Color Red = Color.FromHex("#d9534f");
        static Color Gray = Color.Gray;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast accepts only a boxed int or null; a value of any other type throws
            // InvalidCastException.
            var priority = (int?)value;
            if (priority != null)
            {
                // Low (0) gives green, Medium (1) yellow and High (2) red; any other number, such
                // as 3, matches no case and falls through to gray below, as null does.
                switch (priority)
                {
                    case CasePriority.Low:
                        return Green;

                    case CasePriority.Medium:
                        return Yellow;

                    case CasePriority.High:
                        return Red;
                }
            }

            return Gray;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
