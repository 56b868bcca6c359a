/*
 * Puts a single-line entry in the icon-caption layout and mirrors its text with the Text bindable
 * property in both directions. Write-only setters pass the placeholder, password masking and
 * keyboard straight to the entry. When the entry loses focus, the bound UnfocusedCommand runs with
 * UnfocusedCommandParameter. A tap on the control focuses the entry.
 */
using Xamarin.Forms;

namespace DralaTec.UIComponents
{
    public class IconCaptionEntry : IconCaptionUIBase
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create("Text", typeof(string), typeof(IconCaptionEntry), string.Empty, BindingMode.TwoWay,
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
        /// Both command properties only store values; Entry_Unfocused is the only place they are
        /// read.
        /// </summary>
        public static readonly BindableProperty UnfocusedCommandProperty =
            BindableProperty.Create("UnfocusedCommand", typeof(Command), typeof(IconCaptionEntry), null, BindingMode.TwoWay);
        public Command UnfocusedCommand
        {
            get
            {
                return (Command)GetValue(UnfocusedCommandProperty);
            }

            set
            {
                SetValue(UnfocusedCommandProperty, value);
            }
        }

        public static readonly BindableProperty UnfocusedCommandParameterProperty =
            BindableProperty.Create("UnfocusedCommandParameter", typeof(object), typeof(IconCaptionEntry), null, BindingMode.TwoWay);
        public object UnfocusedCommandParameter
        {
            get
            {
                return GetValue(UnfocusedCommandParameterProperty);
            }

            set
            {
                SetValue(UnfocusedCommandParameterProperty, value);
            }
        }
        /// <summary>
        /// A null value becomes null entry text; any other value is converted with ToString.
        /// </summary>
        private static void HandleTextChanged(BindableObject bindable, object oldValue, object newValue)
		{
			(bindable as IconCaptionEntry).entry.Text = newValue?.ToString();
		}

		private void EntryPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
            // Copies entry edits back to Text. Setting Text then calls HandleTextChanged, which
            // writes the same string back, and an equal value raises no further change.
            if(e.PropertyName == Entry.TextProperty.PropertyName)
            {
                Text = ((Entry)sender).Text;
            }
		}

		private Entry entry;
		protected override void UpdateFontSize(double size)
		{
            entry.FontSize = size;
		}

        /// <summary>
        /// These setters are plain CLR properties, not bindable ones, so they can be set but not
        /// bound or read back.
        /// </summary>
        public string Placeholder
        {
            set
            {
                entry.Placeholder = value;
            }
        }

        public bool IsPassword
        {
            set
            {
                entry.IsPassword = value;
            }
        }

        public Keyboard Keyboard
        {
            set
            {
                entry.Keyboard = value;
            }
        }

        public IconCaptionEntry()
        {
            entry = new Entry()
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center,
                FontSize = 15,
                Margin = new Thickness(0),
            };

			entry.PropertyChanged += EntryPropertyChanged;
            entry.Unfocused += Entry_Unfocused;

			IsSeperatorVisible = false;

			Children.Add(entry, 1, 2, 1, 2);

            GestureRecognizers.Add(new TapGestureRecognizer()
            {
                Command = new Command(() => 
                {
                    entry.Focus();
                })
            });

            // On every property change of the control, the text is set to a fixed black when
            // enabled and to gray when disabled.
            PropertyChanged += delegate (object sender, System.ComponentModel.PropertyChangedEventArgs e)
            {
                entry.TextColor = IsEnabled ? Color.Black : Color.Gray;
            };
        }

        /// <summary>
        /// Does nothing when no command is bound.
        /// </summary>
        private void Entry_Unfocused(object sender, FocusEventArgs e)
        {
            UnfocusedCommand?.Execute(UnfocusedCommandParameter);
        }
    }
}
