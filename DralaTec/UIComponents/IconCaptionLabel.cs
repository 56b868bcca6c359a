/*
 * Displays read-only text in the icon-caption layout. Text is bound one way, and each change is
 * copied into the inner label, with null shown as no text. On every property change the label
 * turns black or gray according to IsEnabled. UpdateFontSize passes the size to it.
 */
using Xamarin.Forms;

namespace DralaTec.UIComponents
{
    public class IconCaptionLabel : IconCaptionUIBase
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create("Text", typeof(string), typeof(IconCaptionLabel), string.Empty, BindingMode.OneWay,
                propertyChanged: HandleTextChanged);
        public string Text
        {
            get
            {
                return (string)GetValue(TextProperty);
            }

            set
            {
                SetValue(TextProperty, value);
            }
        }
		/// <summary>
		/// Null becomes null label text; any other value goes through ToString.
		/// </summary>
		private static void HandleTextChanged(BindableObject bindable, object oldValue, object newValue)
		{
			(bindable as IconCaptionLabel).label.Text = newValue?.ToString();
		}

		private void EntryPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
            if(e.PropertyName == Label.TextProperty.PropertyName)
            {
                Text = ((Label)sender).Text;
            }
		}

		private Label label;
		protected override void UpdateFontSize(double size)
		{
            label.FontSize = size;
		}

		public IconCaptionLabel()
        {
            label = new Label()
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(4, 0),
            };

			// Occupies column 1, row 1 of the base grid, like the other caption controls.
			Children.Add(label, 1, 2, 1, 2);

            PropertyChanged += delegate (object sender, System.ComponentModel.PropertyChangedEventArgs e)
            {
                label.TextColor = IsEnabled ? Color.Black : Color.Gray;
            };
        }
    }
}
