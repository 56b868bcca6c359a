using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace DralaTec.Converters
{
    public class FullpathLastXSegmentsConverter : IValueConverter
    {
        public static FullpathLastXSegmentsConverter Instance = new FullpathLastXSegmentsConverter();

        private FullpathLastXSegmentsConverter() { }

        /// <summary>
        /// Keeps the last X '&gt;' segments of a full path, X given as the parameter, so with 3
        /// "A&gt;B&gt;C&gt;D&gt;E" becomes "C&gt;D&gt;E"; shorter paths are shown whole.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var fullPath = value as string;
            if (string.IsNullOrWhiteSpace(fullPath))
            {
                return "";
            }

            int count;
            if (parameter == null || !int.TryParse(parameter.ToString(), out count))
            {
                return fullPath;
            }

            var tokens = fullPath.Split('>');
            return string.Join(">", tokens.Skip(Math.Max(0, tokens.Length - count))).Trim();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
