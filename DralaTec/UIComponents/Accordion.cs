/*
 * Collapsible section: a tappable header row (title plus an arrow icon) sits over a frame whose
 * visibility follows IsExpanded. The constructor builds the view tree once, and every property
 * afterwards writes into those stored child views. A tap on the header flips IsExpanded, whose
 * setter shows or hides the detail frame and swaps the arrow between pointing right and pointing
 * down. Colors and font sizes are bindable properties whose change callbacks copy each new value
 * onto the matching child view.
 */
using System.Collections.Generic;

using Xamarin.Forms;

namespace DralaTec.UIComponents
{

    public class Accordion : StackLayout
    {
        /// <summary>
        /// Changes made through SetValue or a binding land in this callback, which runs the
        /// IsExpanded setter so the detail frame and arrow follow. That setter's SetValue passes
        /// the same value again, which raises no second change.
        /// </summary>
        public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(Accordion), false, BindingMode.TwoWay, null, (bindable, oldValue, newValue) =>
        {
            var accordion = (Accordion)bindable;
            accordion.IsExpanded = (bool)newValue;
        });

        /// <summary>
        /// Only the title label's size follows this property; the arrow keeps the size it was given
        /// in the constructor.
        /// </summary>
        public static readonly BindableProperty TitleFontSizeProperty =
            BindableProperty.Create(
                propertyName: nameof(TitleFontSize),
                returnType: typeof(double),
                declaringType: typeof(Accordion),
                defaultValue: 20d,
                propertyChanged: (bindable, old, newValue) =>
                {
                    if (newValue != null)
                        ((Accordion)bindable).title.FontSize = (double)newValue;
                });
        /// <summary>
        /// FontSize also writes title.FontSize through UpdateFontSize, so whichever of FontSize and
        /// TitleFontSize changed last decides the title's size.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(
                propertyName: nameof(FontSize),
                returnType: typeof(double),
                declaringType: typeof(Accordion),
                defaultValue: 15d,
                propertyChanged: (bindable, old, newValue) =>
                {
                    if (newValue != null)
                        ((Accordion)bindable).UpdateFontSize((double)newValue);
                });
        /// <summary>
        /// These child views are created in the constructor and reused by every property below;
        /// being protected, they are also reachable from subclasses.
        /// </summary>
        protected Label title;
        protected FontAwesomeLabel arrowIcon;
        protected StackLayout headerStack;
        protected StackLayout headerStackWithArrow;
        protected Frame detailFrame;
        protected StackLayout detailStack;
        /// <summary>
        /// Each set appends the view under the title inside headerStack; earlier views stay and
        /// nothing is replaced.
        /// </summary>
        public View HeaderStack
        {
            set
            {
                headerStack.Children.Add(value);
            }
        }
        /// <summary>
        /// Returns the header row's live recognizer list, which already holds the toggle tap, so
        /// recognizers added here fire in addition to it.
        /// </summary>
        public IList<IGestureRecognizer> HeaderStackGestureRecognizers
        {
            get
            {
                return headerStackWithArrow.GestureRecognizers;
            }
        }
        /// <summary>
        /// Replaces the frame's content, so detailStack, which the constructor set as that content,
        /// is no longer shown.
        /// </summary>
        public View DetailFrame
        {
            set
            {
                detailFrame.Content = value;
            }
        }

        public Thickness DetailFramePadding
        {
            get
            {
                return detailFrame.Padding;
            }
            set
            {
                detailFrame.Padding = value;
            }
        }

        /// <summary>
        /// Null hides the label so it takes no space; any string, even an empty one, shows it.
        /// </summary>
        public string Title
        {
            set
            {
                title.Text = value;
                title.IsVisible = value != null;
            }
        }

        /// <summary>
        /// True gives detailStack a 40-unit left margin, and false gives it none.
        /// </summary>
        public bool HasIndent
        {
            set
            {
                detailStack.Margin = value ? new Thickness(40, 0, 0, 0) : new Thickness(0);
            }
        }

        /// <summary>
        /// The setter drives visibility directly, so both assigning IsExpanded and binding to it
        /// update the frame and the arrow.
        /// </summary>
        public bool IsExpanded
        {
            get
            {
                return (bool)GetValue(IsExpandedProperty);
            }
            set
            {
                SetValue(IsExpandedProperty, value);
                detailFrame.IsVisible = value;
                updateExpansion();
            }
        }

        public double TitleFontSize
        {
            get
            {
                return (double)GetValue(TitleFontSizeProperty);
            }
            set
            {
                SetValue(TitleFontSizeProperty, value);
            }
        }
        public double FontSize
        {
            get
            {
                return (double)GetValue(FontSizeProperty);
            }
            set
            {
                SetValue(FontSizeProperty, value);
            }
        }

        protected void UpdateFontSize(double size)
        {
            title.FontSize = size;
        }

        public Color IconColor
        {
            get
            {
                return (Color)GetValue(IconColorProperty);
            }
            set
            {
                SetValue(IconColorProperty, value);
            }
        }

        public Color HeaderColor
        {
            get
            {
                return (Color)GetValue(HeaderColorProperty);
            }
            set
            {
                SetValue(HeaderColorProperty, value);
            }
        }

        public Color TitleColor
        {
            get
            {
                return (Color)GetValue(TitleColorProperty);
            }
            set
            {
                SetValue(TitleColorProperty, value);
            }
        }

        public Accordion()
        {
            // The initial font size 20 and color Black come from the bindable defaults, because no
            // value has been set yet.
            title = new Label { FontSize = TitleFontSize, TextColor = TitleColor, FontAttributes = FontAttributes.Bold, VerticalTextAlignment = TextAlignment.Center, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.StartAndExpand };
            // Text is always null at this point, so the title starts hidden until Title is set.
            if (title.Text == null)
                title.IsVisible = false;
            // The arrow starts pointing right because detailFrame starts hidden, which matches
            // IsExpanded's default of false.
            arrowIcon = new FontAwesomeLabel
            {
                Text = FontAwesomeConstants.FAAngleRight,
                FontSize = TitleFontSize,
                TextColor = IconColor,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Margin = new Thickness(5, 0)
            };

            headerStack = new StackLayout() { VerticalOptions = LayoutOptions.Center, Padding = new Thickness(5, 5) };
            headerStack.Children.Add(title);
            // This horizontal row holds headerStack and then the arrow, which EndAndExpand pushes
            // to the right end.
            headerStackWithArrow = new StackLayout() { Orientation = StackOrientation.Horizontal, BackgroundColor = Color.LightGray, VerticalOptions = LayoutOptions.Center, Padding = new Thickness(5, 5) };
            headerStackWithArrow.Children.Add(headerStack);
            headerStackWithArrow.Children.Add(arrowIcon);

            detailFrame = new Frame { BorderColor = Color.Transparent, BackgroundColor = Color.Transparent, HasShadow = false, IsVisible = false };
            detailStack = new StackLayout { BackgroundColor = Color.Transparent, IsVisible = false };
            detailFrame.Content = detailStack;

            Children.Add(headerStackWithArrow);
            Children.Add(detailFrame);

            // Only the header row takes this tap, so taps on content inside the detail frame don't
            // toggle the section.
            var tapEvent = new TapGestureRecognizer();
            tapEvent.Tapped += viewTapped;
            headerStackWithArrow.GestureRecognizers.Add(tapEvent);
        }

        /// <summary>
        /// Static fields are initialized before any constructor runs, so the constructor can read
        /// IconColor even though this field is declared below it.
        /// </summary>
        public static readonly BindableProperty IconColorProperty =
            BindableProperty.Create(propertyName: nameof(IconColor),
                                    returnType: typeof(Color),
                                    declaringType: typeof(Accordion),
                                    defaultValue: Color.Gray,
                                    propertyChanged: (bindable, old, newValue) =>
                                    {
                                        if (newValue != null)
                                            ((Accordion)bindable).arrowIcon.TextColor = (Color)newValue;
                                    });

        /// <summary>
        /// The header row starts LightGray, and this callback only runs when the value changes from
        /// the Transparent default. The row therefore stays LightGray until a color other than
        /// Transparent is assigned.
        /// </summary>
        public static readonly BindableProperty HeaderColorProperty =
            BindableProperty.Create(propertyName: nameof(HeaderColor),
                                    returnType: typeof(Color),
                                    declaringType: typeof(Accordion),
                                    defaultValue: Color.Transparent,
                                    propertyChanged: (bindable, old, newValue) =>
                                    {
                                        if (newValue != null)
                                            ((Accordion)bindable).headerStackWithArrow.BackgroundColor = (Color)newValue;
                                    });

        public static readonly BindableProperty TitleColorProperty =
            BindableProperty.Create(propertyName: nameof(TitleColor),
                                    returnType: typeof(Color),
                                    declaringType: typeof(Accordion),
                                    defaultValue: Color.Black,
                                    propertyChanged: (bindable, old, newValue) =>
                                    {
                                        if (newValue != null)
                                            ((Accordion)bindable).title.TextColor = (Color)newValue;
                                    });


        public void viewTapped(object sender, System.EventArgs e)
        {
            // A disabled accordion ignores taps and keeps its current state.
            if (!IsEnabled)
                return;

            IsExpanded = !IsExpanded;
            updateExpansion();
        }
        public void updateExpansion()
        {
            // Shows the down angle when expanded and the right angle when collapsed. It reads
            // IsExpanded, so it must run after the value is stored.
            arrowIcon.Text = IsExpanded ? FontAwesomeConstants.FAAngleDown : FontAwesomeConstants.FAAngleRight;
        }
    }
}
