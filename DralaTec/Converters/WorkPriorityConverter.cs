/*
 * Converts a numeric work priority to its localised Low, Medium or High label, and converts the
 * label back. Convert yields an empty string for an unknown or null priority, but ConvertBack
 * yields null for unknown text, so the two directions report a miss differently.
 */
using System;
using System.Globalization;
using DralaTec.Resources;
using Xamarin.Forms;

namespace DralaTec.Converters
{
    public class WorkPriorityConverter : IValueConverter
    {
        public static WorkPriorityConverter Instance = new WorkPriorityConverter();

        private WorkPriorityConverter() { }

        /// <summary>
        /// Covers only 0–2; Critical (3) from CasePriority shows blank here.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null priority falls through the switch to the empty string; a boxed non-int value
            // throws here.
            var priority = (int?)value;
            switch (priority)
            {
                case 0: return DisplayableResources.Priority_Low;
                case 1: return DisplayableResources.Priority_Medium;
                case 2: return DisplayableResources.Priority_High;
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Exact, case-sensitive match against the localised labels; anything else gives null.
            var priorityText = (string)value;
            // Because this is an ordinal string compare, the empty string that Convert returns
            // matches no label and comes back as null.
            if (priorityText == DisplayableResources.Priority_Low)
            {
                return 0;
            }
            else if (priorityText == DisplayableResources.Priority_Medium)
            {
                return 1;
            }
            else if (priorityText == DisplayableResources.Priority_High)
            {
                return 2;
            }
            return null;
        }
    }
}
