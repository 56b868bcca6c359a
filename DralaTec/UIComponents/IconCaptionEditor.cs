/*
 * Puts an editor in the icon-caption layout and keeps its text in step with the Text bindable
 * property in both directions. Setting Text pushes the value into the editor, and each edit writes
 * back to Text. The echo stops because an equal value raises no further change. EditorFontColor
 * colours the editor text and the separator, and a tap anywhere on the control focuses the editor.
 */
using Xamarin.Forms;

namespace DralaTec.UIComponents
{
    public class IconCaptionEditor : IconCaptionUIBase
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create("Text", typeof(string), typeof(IconCaptionEditor), string.Empty, BindingMode.TwoWay,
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
        /// Sets the editor text, the separator colour and the separator background to the new
        /// colour in one step.
        /// </summary>
        public static readonly BindableProperty EditorFontColorProperty =
            BindableProperty.Create("EditorFontColor", typeof(Color), typeof(IconCaptionEditor), Color.Black, BindingMode.TwoWay,
                propertyChanged: (bindable, old, newValue) =>
                {
                    if(newValue != null)
                    {
                        (bindable as IconCaptionEditor).editor.TextColor = (Color)newValue;
                        (bindable as IconCaptionEditor).seperator.Color = (Color)newValue;

                        (bindable as IconCaptionEditor).seperator.BackgroundColor = (Color)newValue;
                    }
                });
        public Color EditorFontColor
        {
            get
            {
                return (Color)GetValue(EditorFontColorProperty);
            }

            set
            {
                SetValue(EditorFontColorProperty, value);
            }
        }
		/// <summary>
		/// A null value becomes null editor text; any other value goes through ToString.
		/// </summary>
		private static void HandleTextChanged(BindableObject bindable, object oldValue, object newValue)
		{
			(bindable as IconCaptionEditor).editor.Text = newValue?.ToString();
		}

		/// <summary>
		/// Forwards only Text changes from the inner editor; its other property changes are
		/// ignored.
		/// </summary>
		private void EditorPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
            if(e.PropertyName == Editor.TextProperty.PropertyName)
            {
                Text = ((Editor)sender).Text;
            }
		}

		private AutoExpandingEditor editor;
		protected override void UpdateFontSize(double size)
		{
            editor.FontSize = size;
		}

		public IconCaptionEditor()
        {
            // PlaceholderColor reads EditorFontColor while it still holds its black default, so
            // later colour changes never reach the placeholder.
            editor = new AutoExpandingEditor()
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 15,
                Margin = new Thickness(0),
                PlaceholderColor = EditorFontColor,
            };

			editor.PropertyChanged += EditorPropertyChanged;

			IsSeperatorVisible = false;

			// Occupies column 1, row 1 of the base grid, the same cell as the other caption
			// controls.
			Children.Add(editor, 1, 2, 1, 2);

            GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() => 
                {
                    editor.Focus();
                })
            });

            // Runs on every property change, not only IsEnabled: an enabled editor shows
            // EditorFontColor, a disabled one gray.
            PropertyChanged += delegate (object sender, System.ComponentModel.PropertyChangedEventArgs e)
            {
                editor.TextColor = IsEnabled ? EditorFontColor : Color.Gray;
            };
        }
    }
}
