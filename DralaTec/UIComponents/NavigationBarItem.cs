/*
 * Builds one tappable navigation bar entry as a grid with a single 60-wide column. A larger icon
 * glyph sits in a 40-high top row and a small truncated caption in a 20-high row below. IconText
 * and DetailText are copied into the two labels when they change, and TapCommand replaces the
 * item's tap gesture.
 */
using Xamarin.Forms;

namespace DralaTec.UIComponents
{
    public class NavigationBarItem : Grid
    {
        /// <summary>
        /// Defaults to the question glyph, so an item with no IconText set still shows an icon.
        /// </summary>
        public static readonly BindableProperty IconTextProperty = BindableProperty.Create(nameof(IconText), typeof(string), typeof(NavigationBarItem), FontAwesomeConstants.FAQuestion, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                ((NavigationBarItem)bindable).IconLabel.Text = newValue?.ToString();
            });

        public static readonly BindableProperty DetailTextProperty = BindableProperty.Create(nameof(DetailText), typeof(string), typeof(NavigationBarItem), string.Empty, BindingMode.TwoWay,
                    propertyChanged: (bindable, oldValue, newValue) =>
                    {
                        ((NavigationBarItem)bindable).DetailsLabel.Text = newValue?.ToString();
                    });

        /// <summary>
        /// Clearing first means each new command replaces the previous tap recognizer; this clears
        /// every recognizer on the item, not only ones added here. Null leaves the item with none,
        /// so taps then do nothing.
        /// </summary>
        public static readonly BindableProperty TapCommandProperty = BindableProperty.Create(nameof(TapCommand), typeof(Command), typeof(NavigationBarItem), null, BindingMode.TwoWay,
                    propertyChanged: (bindable, oldValue, newValue) =>
                    {
                        ((NavigationBarItem)bindable).GestureRecognizers.Clear();
                        if (newValue != null && newValue is Command)
                        {
                            ((NavigationBarItem)bindable).GestureRecognizers.Add(new TapGestureRecognizer() { Command = (Command)newValue });
                        }
                    });

        FontAwesomeLabel IconLabel;
        Label DetailsLabel;

        public string IconText
        {
            get => (string)GetValue(IconTextProperty);
            set => SetValue(IconTextProperty, value);
        }

        public string DetailText
        {
            get => (string)GetValue(DetailTextProperty);
            set => SetValue(DetailTextProperty, value);
        }

        public Command TapCommand
        {
            get => (Command)GetValue(TapCommandProperty);
            set => SetValue(TapCommandProperty, value);
        }

        public NavigationBarItem()
        {
            RowDefinitions.Add(new RowDefinition()
            {
                Height = 40
            });
            RowDefinitions.Add(new RowDefinition()
            {
                Height = 20
            });
            ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = 60
            });

            // Reads IconText's default here because property-changed callbacks do not run for
            // default values. The icon is aligned to the bottom of its row, next to the caption
            // below.
            IconLabel = new FontAwesomeLabel()
            {
                Text = IconText,
                TextColor = Color.White,
                FontSize = 20,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End,
                VerticalTextAlignment = TextAlignment.End,
                HorizontalTextAlignment = TextAlignment.Center
            };
            Children.Add(IconLabel, 0, 1, 0, 1);

            // Starts with no text, matching the empty DetailText default. Tail truncation keeps
            // long captions inside the 60-wide column.
            DetailsLabel = new Label()
            {
                TextColor = Color.White,
                FontSize = 10,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                VerticalTextAlignment = TextAlignment.Start,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation
            };
            Children.Add(DetailsLabel, 0, 1, 1, 2);
        }
    }
}
