/*
 * Turns a stored timeliness flag into the Met or Not met label, and turns the label back into the
 * flag. The pair is symmetric, so a two-choice picker can edit an int field: 1 gives Met, and Met
 * gives 1.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DralaTec.Converters
{
    public class WorkContractorTimelinessTextConverter : IValueConverter
    {
        public static WorkContractorTimelinessTextConverter Instance = new WorkContractorTimelinessTextConverter();

        private WorkContractorTimelinessTextConverter() { }

        /// <summary>
        /// 1 means met, 0 means not met; any other number or null gives null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A boxed value of any type other than int, such as a long, throws on this cast.
            var timeliness = (int?)value;
            switch (timeliness)
            {
                case 1: return Resources.Enum.WorkContractorTimeliness_Met;
                // 0 is a real answer, Not met, so an int field left at its default shows that
                // label rather than a blank.
                case 0: return Resources.Enum.WorkContractorTimeliness_NotMet;
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var timelinessText = (string)value;
            // Matching ignores case; unmatched or null text gives null.
            if (Resources.Enum.WorkContractorTimeliness_Met.Equals(timelinessText, StringComparison.OrdinalIgnoreCase))
            {
                return 1;
            }
            else if (Resources.Enum.WorkContractorTimeliness_NotMet.Equals(timelinessText, StringComparison.OrdinalIgnoreCase))
            {
                return 0;
            }
            return null;
        }
    }
}
