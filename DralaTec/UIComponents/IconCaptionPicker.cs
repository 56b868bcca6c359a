/*
 * Shows a chosen value as a label in the icon-caption layout and leaves picking to TapCommand,
 * which becomes the control's tap recognizer whenever it is set. Setting ItemSource renders it.
 * Null shows the placeholder in italics. Otherwise the text comes from ToString, or, when
 * DisplayablePropertyName is set, from that property read by reflection. LabelFontColor colours
 * the label and the separator while the control is enabled, and gray replaces it when disabled.
 */
using Xamarin.Forms;

namespace DralaTec.UIComponents
{
    public class IconCaptionPicker : IconCaptionUIBase
    {
        /// <summary>
        /// Clears every gesture recognizer first, including the one added in the constructor, so a
        /// new command replaces the old one and a null command leaves none.
        /// </summary>
        public static readonly BindableProperty TapCommandProperty =
            BindableProperty.Create("TapCommand", typeof(Command), typeof(IconCaptionPicker), null, BindingMode.OneWay,
				propertyChanged: (bindable, oldValue, newValue) =>
				{
				    (bindable as IconCaptionPicker).GestureRecognizers.Clear();

				    if (newValue != null && newValue is Command)
				    {
				        (bindable as IconCaptionPicker).GestureRecognizers.Add(new TapGestureRecognizer()
				        {
				            Command = (Command)newValue
				        });
				    }
		        }
			);
        public Command TapCommand
        {
            get
            {
                return (Command)GetValue(TapCommandProperty);
            }

            set
            {
                SetValue(TapCommandProperty, value);
            }
        }

        /// <summary>
        /// The handler runs only on changes, so the label starts with no text, and the placeholder
        /// appears only once ItemSource is set to null.
        /// </summary>
        public static readonly BindableProperty ItemSourceProperty =
            BindableProperty.Create("ItemSource", typeof(object), typeof(IconCaptionPicker), string.Empty, BindingMode.TwoWay,
                propertyChanged: HandleTextChanged);
        public object ItemSource
        {
            get
            {
                return GetValue(ItemSourceProperty);
            }

            set
            {
                SetValue(ItemSourceProperty, value);
            }
        }

        /// <summary>
        /// Colours the label and the separator; the constructor's handler also reapplies the colour
        /// to the label on every property change while enabled.
        /// </summary>
        public static readonly BindableProperty LabelFontColorProperty =
		BindableProperty.Create("LabelFontColor", typeof(Color), typeof(IconCaptionPicker), Color.Black, BindingMode.TwoWay,
			propertyChanged: (bindable, old, newValue) =>
			{
				if (newValue != null)
				{
					(bindable as IconCaptionPicker).label.TextColor = (Color)newValue;
					(bindable as IconCaptionPicker).seperator.Color = (Color)newValue;
				}
			});

		public Color LabelFontColor
        {
            get
            {
                return (Color)GetValue(LabelFontColorProperty);
            }

            set
            {
                SetValue(LabelFontColorProperty, value);
            }
        }
        private static void HandleTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            IconCaptionPicker picker = (IconCaptionPicker)bindable;
            if (newValue == null)
            {
                picker.ShowPlaceholder();
            }
            else if (picker.DisplayablePropertyName == null)
            {
                picker.ShowText(newValue.ToString());
            }
            else
            {
                // With DisplayablePropertyName "Name" and an item whose Name is "Blue", the label
                // shows Blue. A missing property leaves the label unchanged, and a null property
                // value gives null text.
                var prop = newValue.GetType().GetProperty(picker.DisplayablePropertyName);
                if (prop != null)
                {
                    var value = prop.GetValue(newValue, null);
                    picker.ShowText(value?.ToString());
                }
            }
        }

        /// <summary>
        /// Italics set the placeholder apart from a real value; ShowText turns them off again.
        /// </summary>
        private void ShowPlaceholder()
        {
            label.FontAttributes = FontAttributes.Italic;
            label.Text = placeholder;
        }

        private void ShowText(string text)
        {
            label.FontAttributes = FontAttributes.None;
            label.Text = text;
        }

        /// <summary>
        /// Read only when ItemSource becomes null, so setting it afterwards does not change the
        /// text already shown.
        /// </summary>
        private string placeholder = "";
        public string Placeholder
        {
            set
            {
                this.placeholder = value;
            }
        }

        /// <summary>
        /// Read on each ItemSource change, so it must be set before ItemSource; changing it later
        /// does not re-render.
        /// </summary>
        private string displayablePropertyName;
        public string DisplayablePropertyName
        {
            get
            {
                return displayablePropertyName;
            }
            set
            {
                displayablePropertyName = value;
            }
        }

		private Label label;
		protected override void UpdateFontSize(double size)
		{
            label.FontSize = size;
		}

		public IconCaptionPicker()
        {
            label = new Label()
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(4, 0),
            };

			Children.Add(label, 1, 2, 1, 2);
            // Adds a recognizer with whatever TapCommand holds at construction; setting TapCommand
            // later clears it and adds a new one.
            GestureRecognizers.Add(new TapGestureRecognizer()
			{
				Command = TapCommand
			});

            PropertyChanged += delegate (object sender, System.ComponentModel.PropertyChangedEventArgs e)
            {
                // Runs on every property change, so LabelFontColor is reapplied each time while
                // enabled, and gray is used while disabled.
                label.TextColor = IsEnabled ? LabelFontColor : Color.Gray;
            };
        }
    }
}
