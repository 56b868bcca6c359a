/*
 * Draws a horizontal radio-style row: a glyph label, showing one icon when selected and another
 * when not, followed by a text label. Tapping the row flips IsSelected, whose change handler swaps
 * the glyph and its color; the tap then raises IsSelectedChanged with the new state. Text and
 * FontSize feed the text label, and IconColor feeds the glyph. The selected and unselected glyphs
 * default to dot-circle and circle icons unless they are overridden through the properties or the
 * two-string constructor.
 */
using System;
using Xamarin.Forms;

namespace DralaTec.UIComponents
{
    public class UISelectableItem : StackLayout
    {
        string selectedText;
        string unselectedText;

        /// <summary>
        /// Sets the glyph color only when this value changes. Any later selection change overwrites
        /// it with the fixed selected or unselected color.
        /// </summary>
        public static readonly BindableProperty IconColorProperty = BindableProperty.Create(nameof(IconColor), typeof(Color), typeof(UISelectableItem), Color.LightGray, BindingMode.OneWay,
            propertyChanged: (bindable, old, newValue) =>
            {
                if (newValue != null)
                {
                    (bindable as UISelectableItem).radio.TextColor = (Color)newValue;
                }
            });

        /// <summary>
        /// The 12 default is copied into the label by the constructor, since callbacks do not run
        /// for defaults.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(UISelectableItem), 12d, BindingMode.TwoWay,
            propertyChanged: (bindable, old, newValue) =>
                    {
                        if (newValue != null)
                        {
                            (bindable as UISelectableItem).label.FontSize = (double)newValue;
                        }
                    });

        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(UISelectableItem), string.Empty, BindingMode.OneWay,
                    propertyChanged: (bindable, old, newValue) =>
                    {
                        if (newValue != null)
                        {
                            (bindable as UISelectableItem).label.Text = newValue.ToString();
                        }
                    });

        /// <summary>
        /// The change handler runs only when the value actually changes, so setting the same value
        /// again leaves the glyph untouched.
        /// </summary>
        public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(UISelectableItem), false, BindingMode.OneWay,
            propertyChanged: HandleIsSelectedChanged);

        FontAwesomeLabel radio;
        Label label;

        public Color IconColor
        {
            get => (Color)GetValue(IconColorProperty);
            set => SetValue(IconColorProperty, value);
        }

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>
        /// Falls back to the dot-circle glyph while no custom text has been set.
        /// </summary>
        public string SelectedText
        {
            get => selectedText != null ? selectedText : FontAwesomeConstants.FADotCircleO;
            // Updates the glyph at once only if the item is currently selected; otherwise the
            // stored value is used on the next selection.
            set
            {
                selectedText = value;
                if (IsSelected)
                {
                    radio.Text = value;
                    radio.TextColor = Color.FromHex("#003D7C");
                }
            }
        }

        public string UnselectedText
        {
            get => unselectedText != null ? unselectedText : FontAwesomeConstants.FACircle;
            set
            {
                // Mirrors SelectedText: it repaints only while unselected, using the light gray
                // unselected color.
                unselectedText = value;
                if (!IsSelected)
                {
                    radio.Text = value;
                    radio.TextColor = Color.LightGray;
                }
            }
        }

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        /// <summary>
        /// Raised only by the tap handler, not when IsSelected is set in code or by a binding.
        /// </summary>
        public event EventHandler<ToggledEventArgs> IsSelectedChanged;

        /// <summary>
        /// Reads the glyphs through the SelectedText and UnselectedText getters, so their defaults
        /// apply when no custom glyphs were set.
        /// </summary>
        static void HandleIsSelectedChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (newValue != null)
            {
                UISelectableItem selectableItem = bindable as UISelectableItem;
                bool isSelected = (bool)newValue;

                if (selectableItem != null)
                {
                    selectableItem.radio.Text = isSelected ? selectableItem.SelectedText : selectableItem.UnselectedText;
                    selectableItem.radio.TextColor = isSelected ? Color.FromHex("#003D7C") : Color.LightGray;
                }
            }
        }

        public UISelectableItem()
        {
            Orientation = StackOrientation.Horizontal;

            // Starts with the circle glyph in light gray, matching the unselected default, because
            // the change handler never runs for the initial false.
            radio = new FontAwesomeLabel()
            {
                Text = FontAwesomeConstants.FACircle,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.End,
                HorizontalTextAlignment = TextAlignment.End,
                FontSize = 24,
                WidthRequest = 35,
                TextColor = Color.LightGray
            };

            label = new Label()
            {
                FontSize = this.FontSize,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Start
            };

            Children.Add(radio);
            Children.Add(label);

            var tapGestureRecognizer = new TapGestureRecognizer();
            // Toggling goes through the property, so the change handler repaints the glyph before
            // listeners see the new state. For example, an unselected item that is tapped becomes
            // selected, and the event carries true.
            tapGestureRecognizer.Tapped += (sender, e) =>
            {
                this.IsSelected = !this.IsSelected;
                if (IsSelectedChanged != null)
                {
                    IsSelectedChanged(this, new ToggledEventArgs(this.IsSelected));
                }
            };
            GestureRecognizers.Add(tapGestureRecognizer);
        }

        /// <summary>
        /// Chains to the parameterless constructor first, because the setters below write to the
        /// radio label it creates.
        /// </summary>
        public UISelectableItem(string _selectedText, string _unselectedText) : this()
        {
            SelectedText = _selectedText;
            UnselectedText = _unselectedText;
        }
    }
}
