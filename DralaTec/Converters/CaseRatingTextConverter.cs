/*
 * Turns a numeric case rating from 1 to 5 into its localized label and turns a label back into the
 * number, so a text picker can edit an integer rating. Both directions use the same five resource
 * strings, so a label from Convert reads back as its number as long as the five labels differ.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DralaTec.Converters
{
    public class CaseRatingTextConverter : IValueConverter
    {
        public static CaseRatingTextConverter Instance = new CaseRatingTextConverter();

        private CaseRatingTextConverter() { }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var rating = (int?)value;
            // A null rating, or any number outside 1 to 5, matches no case and gives null.
            switch (rating)
            {
                case 5: return Resources.Enum.CaseRating_Excellent;
                case 4: return Resources.Enum.CaseRating_Good;
                case 2: return Resources.Enum.CaseRating_Poor;
                case 3: return Resources.Enum.CaseRating_Satisfactory;
                case 1: return Resources.Enum.CaseRating_VeryPoor;
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var ratingText = (string)value;
            // Matching is ordinal but ignores letter case, and the checks run in the order
            // written, so the first label that matches decides the number.
            if (Resources.Enum.CaseRating_Excellent.Equals(ratingText, StringComparison.OrdinalIgnoreCase))
            {
                return 5;
            }
            else if (Resources.Enum.CaseRating_Good.Equals(ratingText, StringComparison.OrdinalIgnoreCase))
            {
                return 4;
            }
            else if (Resources.Enum.CaseRating_Poor.Equals(ratingText, StringComparison.OrdinalIgnoreCase))
            {
                return 2;
            }
            else if (Resources.Enum.CaseRating_Satisfactory.Equals(ratingText, StringComparison.OrdinalIgnoreCase))
            {
                return 3;
            }
            else if (Resources.Enum.CaseRating_VeryPoor.Equals(ratingText, StringComparison.OrdinalIgnoreCase))
            {
                return 1;
            }
            // Null input or text matching no label gives null, which leaves the rating unset.
            return null;
        }
    }
}
