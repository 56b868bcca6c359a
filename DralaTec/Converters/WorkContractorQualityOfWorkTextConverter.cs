/*
 * Maps a numeric quality-of-work score to a localised label for display, and maps a chosen label
 * back to its number for the bound model. Both directions use the same five resource labels, so
 * they round-trip: 3 becomes the Satisfactory label, and that label returns 3. The constructor is
 * private, so bindings use the shared instance.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DralaTec.Converters
{
    public class WorkContractorQualityOfWorkTextConverter : IValueConverter
    {
        public static WorkContractorQualityOfWorkTextConverter Instance = new WorkContractorQualityOfWorkTextConverter();

        private WorkContractorQualityOfWorkTextConverter() { }

        /// <summary>
        /// Shows a 1–5 quality score as its label; other values give null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null score falls through the switch to null. A boxed value of any type other than
            // int, such as a long or a string, throws on this cast.
            var score = (int?)value;
            switch (score)
            {
                // The cases are not in numeric order, but each score maps to exactly one label, so
                // the order has no effect: 2 still gives Poor.
                case 5: return Resources.Enum.WorkContractorQualityOfWork_Excellent;
                case 4: return Resources.Enum.WorkContractorQualityOfWork_Good;
                case 2: return Resources.Enum.WorkContractorQualityOfWork_Poor;
                case 3: return Resources.Enum.WorkContractorQualityOfWork_Satisfactory;
                case 1: return Resources.Enum.WorkContractorQualityOfWork_VeryPoor;
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-string value throws on this cast.
            var scoreText = (string)value;
            // Matching ignores case and checks each label in turn.
            if (Resources.Enum.WorkContractorQualityOfWork_Excellent.Equals(scoreText, StringComparison.OrdinalIgnoreCase))
            {
                return 5;
            }
            else if (Resources.Enum.WorkContractorQualityOfWork_Good.Equals(scoreText, StringComparison.OrdinalIgnoreCase))
            {
                return 4;
            }
            else if (Resources.Enum.WorkContractorQualityOfWork_Poor.Equals(scoreText, StringComparison.OrdinalIgnoreCase))
            {
                return 2;
            }
            else if (Resources.Enum.WorkContractorQualityOfWork_Satisfactory.Equals(scoreText, StringComparison.OrdinalIgnoreCase))
            {
                return 3;
            }
            else if (Resources.Enum.WorkContractorQualityOfWork_VeryPoor.Equals(scoreText, StringComparison.OrdinalIgnoreCase))
            {
                return 1;
            }
            // Unmatched or null text gives null, so the bound score is cleared.
            return null;
        }
    }
}
