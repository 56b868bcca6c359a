/*
 * Shows a nullable integer flag as localized Yes, No or blank text, and reads that text back.
 * Unlike a plain yes/no mapping, null stays distinct from 0 in both directions.
 */
using System;
using System.Globalization;
using DralaTec.Resources;
using Xamarin.Forms;

namespace DralaTec.Converters
{
    public class NullableIntToYesNoConverter : IValueConverter
    {
        public static NullableIntToYesNoConverter Instance = new NullableIntToYesNoConverter();

        private NullableIntToYesNoConverter() { }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var data = (int?)value;
            if (data == null)
            {
                // A null value shows as an empty string, which ConvertBack turns back into null,
                // so an unset flag survives a round trip.
                return string.Empty;
            }
            if (data.Value == 0 )
            {
                return DisplayableResources.No;
            }
            // Every nonzero number, negative ones included, shows Yes.
            return DisplayableResources.Yes;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Comparison is exact and case-sensitive, so 1, 0 or null are the only results.
            var data = (string)value;
            if (data == DisplayableResources.Yes)
            {
                return 1;
            }
            if (data == DisplayableResources.No)
            {
                return 0;
            }
            return null;
        }
    }
}
