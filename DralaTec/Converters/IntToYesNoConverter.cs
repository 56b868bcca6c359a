/*
 * Shows an integer flag as the localized Yes or No text and reads that text back as 1 or 0.
 */
using System;
using System.Globalization;
using DralaTec.Resources;
using Xamarin.Forms;

namespace DralaTec.Converters
{
    public class IntToYesNoConverter : IValueConverter
    {
        public static IntToYesNoConverter Instance = new IntToYesNoConverter();

        private IntToYesNoConverter() { }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var data = (int?)value;
            // Null and 0 both show No, and any other number, including negatives, shows Yes, so a
            // null value is written back as 0 after a round trip.
            if (data == null || data == 0 )
            {
                return DisplayableResources.No;
            }
            return DisplayableResources.Yes;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var data = (string)value;
            // Plain string equality is exact and case-sensitive, so only text identical to a
            // resource string maps back; anything else gives null.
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
