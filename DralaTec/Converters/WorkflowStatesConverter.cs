using System;
using System.Globalization;
using DralaTec.Resources;
using Xamarin.Forms;

namespace DralaTec.Converters
{
    public class WorkflowStatesConverter : IValueConverter
    {
        public static WorkflowStatesConverter Instance = new WorkflowStatesConverter();

        private WorkflowStatesConverter() { }

        /// <summary>
        /// Shows a workflow state key as its WorkflowState text, as the inbox titles do; a key
        /// with no text is shown as it is.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var state = value?.ToString();
            if (string.IsNullOrEmpty(state))
            {
                return "";
            }

            return WorkflowState.ResourceManager.GetString(state) ?? state;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
