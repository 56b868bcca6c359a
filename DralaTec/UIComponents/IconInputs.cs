/*
 * Provides Xamarin.Forms grid controls. A base lays out a caption with a hidden required-marker
 * asterisk, a Font Awesome icon column, a separator line and an error label, and a subclass places
 * any view in the row under the caption. Two gallery grids show one templated view per list item
 * in a horizontal scrolling strip, next to or below an add button. Bindable properties push new
 * values into the child views from their property-changed callbacks, so children pick up only
 * changes made after construction. Both galleries detach from the previous list, rebuild the
 * strip, and rebuild it in full on every change of a notifying list.
 */
using System.Collections;
using System.Collections.Specialized;
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;

namespace DralaTec.UIComponents
{
    /// <summary>
    /// Abstract grid base; derived classes must implement UpdateFontSize, which the FontSize
    /// property calls on each change.
    /// </summary>
    public abstract class IconCaptionUIBase : Grid
    {
        /// <summary>
        /// Holds the caption and the asterisk side by side, so IsCaptionVisible hides both
        /// together.
        /// </summary>
        protected StackLayout captionStack;
        protected Label caption;
        protected Label isMandatory;
        protected FontAwesomeLabel faLabel;
        protected BoxView seperator;
        /// <summary>
        /// Starts hidden and spans both columns of the bottom row, so its text can run under the
        /// icon column too.
        /// </summary>
        protected Label ErrorMessage;


        /// <summary>
        /// The initializers below read CaptionFontSize, CaptionColor and IconColor before any caller
        /// can set them, so they start from the bindable defaults (15.0, black and light gray).
        /// Later changes reach them only through the property-changed callbacks.
        /// </summary>
        public IconCaptionUIBase()
        {
            // No spacing between rows, so caption, content, separator and error sit flush and gaps
            // come only from the child margins.
            RowSpacing = 0;
            caption = new Label
            {
                FontSize = CaptionFontSize,
                TextColor = CaptionColor,
                Margin = new Thickness(4, 5)
            };
            isMandatory = new Label
            {
                Text = "*",
                TextColor = Color.Red,
                FontSize = CaptionFontSize,
                IsVisible = false
            };
            seperator = new BoxView
            {
                Color = CaptionColor,
                BackgroundColor = CaptionColor,
                HeightRequest = 1,
                Margin = new Thickness(4, 5)
            };

            captionStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };
            captionStack.Children.Add(caption);
            captionStack.Children.Add(isMandatory);

            faLabel = new FontAwesomeLabel()
            {
                FontSize = CaptionFontSize,
                TextColor = IconColor,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Start,
                Margin = new Thickness(10,0)
            };

            ErrorMessage = new Label()
            {
                FontSize = CaptionFontSize,
                TextColor = Color.LightCoral,
                FontAttributes = FontAttributes.Italic,
                IsVisible = false
            };
            
            // Four auto rows, top to bottom: caption, content (filled by IconCaptionView.view),
            // separator, error message.
            RowDefinitions.Add(new RowDefinition {Height = GridLength.Auto});
            RowDefinitions.Add(new RowDefinition {Height = GridLength.Auto});
            RowDefinitions.Add(new RowDefinition {Height = GridLength.Auto});
            RowDefinitions.Add(new RowDefinition {Height = GridLength.Auto});

            // The icon column starts at zero width so a control with no icon uses the full width;
            // IconText widens it to 40.
            ColumnDefinitions.Add(new ColumnDefinition {Width = 0});
            ColumnDefinitions.Add(new ColumnDefinition {Width = GridLength.Star});
            
            // Children.Add takes left, right, top, bottom with exclusive ends: caption in column 1
            // row 0, icon spanning rows 0 and 1 of column 0 beside caption and content, separator
            // in column 1 row 2, error label across both columns in row 3.
            Children.Add(captionStack, 1, 2, 0, 1);
            Children.Add(faLabel,0,1, 0, 2);
            Children.Add(seperator, 1, 2, 2, 3);
            Children.Add(ErrorMessage, 0, 2, 3, 4);
        }

        public string IconText
        {
            get { return faLabel.Text; }
            set
            {
                faLabel.Text = value;
                // Any non-null text widens the icon column to 40; setting null afterwards does not
                // narrow it again, so the column stays at 40.
                if (faLabel.Text != null)
                    ColumnDefinitions[0].Width = (GridLength) 40;
            }
        }
        /// <summary>
        /// Write-only; the text goes straight to the caption label.
        /// </summary>
        public string CaptionText
        {
            set { caption.Text = value; }
        }

        /// <summary>
        /// OneWay with default false, which matches the asterisk's initial hidden state; each
        /// change sets the asterisk's visibility.
        /// </summary>
        public static readonly BindableProperty IsMandatoryProperty = BindableProperty.Create(nameof(IsMandatory), typeof(bool), typeof(IconCaptionUIBase),
            false, BindingMode.OneWay, null, (bindable, oldValue, newValue) =>
            {

                ((IconCaptionUIBase) bindable).isMandatory.IsVisible = (bool) newValue;
            });

        public bool IsMandatory
        {
            get => (bool) GetValue(IsMandatoryProperty);
            set => SetValue(IsMandatoryProperty, value);
        }

        /// <summary>
        /// Write-only; hides or shows caption and asterisk as one unit.
        /// </summary>
        public bool IsCaptionVisible
        {
            set => captionStack.IsVisible = value;
        }

        public bool IsSeperatorVisible
        {
            set => seperator.IsVisible = value;
        }

        /// <summary>
        /// On change only the caption label takes the new size; the asterisk, icon and error label
        /// keep the size read in the constructor.
        /// </summary>
        public static readonly BindableProperty CaptionFontSizeProperty = BindableProperty.Create(
            nameof(CaptionFontSize), typeof(double), typeof(IconCaptionUIBase), 15.0, BindingMode.TwoWay, null,
            (bindable, old, newValue) =>
            {
                if (newValue != null)
                {
                    var value = (double)newValue;
                    ((IconCaptionUIBase) bindable).caption.FontSize = value;
                }
            });

        public double CaptionFontSize
        {
            get => (double)GetValue(CaptionFontSizeProperty);
            set => SetValue(CaptionFontSizeProperty, value);
        }


        /// <summary>
        /// No child is sized here; each change is handed to the subclass through UpdateFontSize.
        /// </summary>
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(
            nameof(FontSize), typeof(double), typeof(IconCaptionUIBase), 15.0, BindingMode.TwoWay, null,
            (bindable, old, newValue) =>
            {
                if (newValue != null) ((IconCaptionUIBase)bindable).UpdateFontSize((double) newValue);
            });
        protected abstract void UpdateFontSize(double size);

        public double FontSize
        {
            get => (double) GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        /// <summary>
        /// Each change recolors the icon glyph only.
        /// </summary>
        public static readonly BindableProperty IconColorProperty = BindableProperty.Create(
            nameof(IconColor), typeof(Color), typeof(IconCaptionUIBase), Color.LightGray, BindingMode.TwoWay,
            null, (bindable, old, newValue) =>
            {
                if (newValue != null) ((IconCaptionUIBase)bindable).faLabel.TextColor = (Color) newValue;
            });

        public Color IconColor
        {
            get => (Color) GetValue(IconColorProperty);
            set => SetValue(IconColorProperty, value);
        }

        /// <summary>
        /// Caption text and separator line share this color; both Color and BackgroundColor of the
        /// 1-unit separator are set so the line shows the new color.
        /// </summary>
        public static readonly BindableProperty CaptionColorProperty = BindableProperty.Create(
            nameof(CaptionColor), typeof(Color), typeof(IconCaptionUIBase), Color.Black, BindingMode.TwoWay,
            null,
            (bindable, old, newValue) =>
            {
                if (newValue != null)
                {
                    var field = bindable as IconCaptionUIBase;
                    field.caption.TextColor = (Color) newValue;
                    field.seperator.Color = (Color) newValue;
                    field.seperator.BackgroundColor = (Color) newValue;
                }
            });

        public Color CaptionColor
        {
            get => (Color) GetValue(CaptionColorProperty);
            set => SetValue(CaptionColorProperty, value);
        }
    }

    /// <summary>
    /// Concrete caption control whose content is whatever view is assigned to view.
    /// </summary>
    public class IconCaptionView : IconCaptionUIBase
    {
        public View view
        {
            // Write-only: each assignment adds another child to column 1 row 1 without removing
            // the earlier one, so earlier views stay in the same cell.
            set { Children.Add(value, 1, 2, 1, 2); }
        }
        protected override void UpdateFontSize(double size)
        {
        }
    }


    /// <summary>
    /// Attachment strip: a paperclip caption across the top, an add button at the bottom left and a
    /// horizontally scrolling row of item views to its right.
    /// </summary>
    public class ImageGallery : Grid
    {
        private readonly StackLayout _imageStack;
        private readonly ScrollView _scrollView;
        /// <summary>
        /// Keeps the handler subscribed to the current list so the same delegate can be removed
        /// when the list is replaced.
        /// </summary>
        private NotifyCollectionChangedEventHandler itemsChanged;
        private readonly SvgCachedImage _addButton;

        public ImageGallery()
        {
            // Row 0 holds the caption across both columns; row 1 holds the add button in the
            // auto-width column and the scroll view in the star column.
            RowDefinitions.Add(new RowDefinition {Height = GridLength.Auto});
            RowDefinitions.Add(new RowDefinition {Height = GridLength.Auto});
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            
            _scrollView = new ScrollView();
            
            _scrollView.Orientation = ScrollOrientation.Horizontal;

            _imageStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };

            _scrollView.Content = _imageStack;

            _addButton = new SvgCachedImage
            {
                Source = UIConfig.AddButtonSvgPath,
                HeightRequest = 60,
                WidthRequest = 60,
                Margin = new Thickness(10)
            };

            Label lbl = new Label
            {
                FontFamily = Device.RuntimePlatform=="iOS" ? "Font Awesome 5 Free": "fontawesome5.ttf#Font Awesome 5 Free Solid",
                Text = FontAwesomeConstants.FAPaperclip + " Attachments",
                Margin = new Thickness(5,0,0,0),
            };
            
            Children.Add(lbl,0,2,0,1);
            // Children.Add(view, column, row) form: button at column 0 row 1, scroll view at
            // column 1 row 1.
            Children.Add(_addButton,0,1);
            Children.Add(_scrollView,1,1);
        }

        /// <summary>
        /// A Command attaches one tap recognizer, replacing any earlier one, and shows the button;
        /// null hides it and clears the recognizers. The callback does not run for the null
        /// default, so the button starts visible with no recognizer until a value is set.
        /// </summary>
        public static readonly BindableProperty AddCommandProperty = BindableProperty.Create(nameof(AddCommand),
            typeof(Command),
            typeof(ImageGallery), null, BindingMode.OneWay,
            null, (bindable, oldValue, newValue) =>
            {
                if (newValue != null && newValue is Command)
                {
                    var gallery = bindable as ImageGallery;
                    gallery._addButton.GestureRecognizers.Clear();
                    gallery._addButton.GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = newValue as Command
                    });
                    gallery._addButton.IsVisible = true;
                }
                else
                {
                    var gallery = bindable as ImageGallery;
                    gallery._addButton.GestureRecognizers.Clear();
                    gallery._addButton.IsVisible = false;
                }
            });

        public IList ItemsSource
        {
            get => (IList) GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        /// <summary>
        /// Plain property, read only while views are built; set it before ItemsSource, since
        /// changing it later does not rebuild views already shown.
        /// </summary>
        public DataTemplate ItemTemplate { get; set; }

        public Command AddCommand
        {
            get => (Command)GetValue(AddCommandProperty);
            set => SetValue(AddCommandProperty, value);
        }

        /// <summary>
        /// Forwards to ItemsSourceChanged; by the time this callback runs, ItemsSource already
        /// returns newValue.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource),
            typeof(IList),
            typeof(ImageGallery), null, BindingMode.TwoWay, null,
            (bindable, oldValue, newValue) =>
            {
                ((ImageGallery) bindable).ItemsSourceChanged(bindable, oldValue, newValue);
            });

        /// <summary>
        /// Clears the strip, then builds one template instance per item, with the item as its
        /// BindingContext. A null list stops before any template is used. The old list's change
        /// handler is removed.
        /// </summary>
        private void ItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Unsubscribe first so the outgoing list no longer rebuilds this strip.
            if (oldValue is INotifyCollectionChanged old)
                old.CollectionChanged -= itemsChanged;
            _imageStack.Children.Clear();

            if (ItemsSource == null)
                return;

            // Views are added in list order, left to right; a three-item list yields three views.
            foreach (var item in ItemsSource)
            {
                // Each item gets a fresh instance of the template content, which must be a View
                // for the cast to succeed.
                var view = (View) ItemTemplate.CreateContent();
                if (view != null) view.BindingContext = item;
                _imageStack.Children.Add(view);
            }

            // If the new list raises change notifications, every change clears the strip and
            // rebuilds it from the whole list, until the list is replaced. Additions and removals
            // are not applied individually.
            if (newValue is INotifyCollectionChanged c)
                c.CollectionChanged += itemsChanged = (sender, args) =>
                {
                    // The handler reads ItemsSource at event time; adding one item to a three-item
                    // list clears the strip and creates four fresh views.
                    _imageStack.Children.Clear();
                    foreach (var item in ItemsSource)
                    {
                        var view = (View) ItemTemplate.CreateContent();
                        if (view != null) view.BindingContext = item;
                        _imageStack.Children.Add(view);
                    }
                };
        }
    }

    /// <summary>
    /// Single-column variant: caption, a large camera glyph as add button, then the scrolling
    /// strip, in three rows, with bindable caption and icon visibility and a bindable image height.
    /// </summary>
    public class ImageGalleryCustomizable : Grid
    {
        private readonly StackLayout _imageStack;
        private readonly ScrollView _scrollView;
        private NotifyCollectionChangedEventHandler itemsChanged;

        /// <summary>
        /// Each change sets the add button's MinimumHeightRequest; the 60 default is not pushed,
        /// since the callback runs only on change, and the button keeps its HeightRequest of 140.
        /// </summary>
        public static readonly BindableProperty ImageHeightProperty = BindableProperty.Create(nameof(ImageHeight),
            typeof(double),
            typeof(ImageGalleryCustomizable), 60.0, BindingMode.TwoWay,
            null, (bindable, oldValue, newValue) =>
            {
                var gallery = bindable as ImageGalleryCustomizable;
                gallery._addButton.MinimumHeightRequest = (double) newValue;
            });

        public static readonly BindableProperty IsCaptionVisibleProperty = BindableProperty.Create(
            nameof(IsCaptionVisible), typeof(bool), typeof(ImageGalleryCustomizable), true,
            BindingMode.TwoWay,
            null, (bindable, oldValue, newValue) =>
            {
                var gallery = bindable as ImageGalleryCustomizable;
                // Children[0] is the caption label only because the constructor adds it first;
                // reordering those Add calls changes what these two properties hide.
                gallery.Children[0].IsVisible = (bool)newValue;
            });
        public static readonly BindableProperty IsIconVisibleProperty = BindableProperty.Create(
            nameof(IsIconVisible), typeof(bool), typeof(ImageGalleryCustomizable), true,
            BindingMode.TwoWay,
            null, (bindable, oldValue, newValue) =>
            {
                var gallery = bindable as ImageGalleryCustomizable;
                // Children[1] is the add button; AddCommand also writes its IsVisible, so
                // whichever of the two changes last decides whether it shows.
                gallery.Children[1].IsVisible = (bool)newValue;
            });

        /// <summary>
        /// Same tap-recognizer logic as in ImageGallery, applied to the camera glyph.
        /// </summary>
        public static readonly BindableProperty AddCommandProperty = BindableProperty.Create(nameof(AddCommand),
            typeof(Command),
            typeof(ImageGalleryCustomizable), null, BindingMode.OneWay,
            null, (bindable, oldValue, newValue) =>
            {
                if (newValue != null && newValue is Command)
                {
                    var gallery = bindable as ImageGalleryCustomizable;
                    gallery._addButton.GestureRecognizers.Clear();
                    gallery._addButton.GestureRecognizers.Add(new TapGestureRecognizer
                    {
                        Command = newValue as Command
                    });
                    gallery._addButton.IsVisible = true;
                }
                else
                {
                    var gallery = bindable as ImageGalleryCustomizable;
                    gallery._addButton.GestureRecognizers.Clear();
                    gallery._addButton.IsVisible = false;
                }
            });

        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource),
            typeof(IList),
            typeof(ImageGalleryCustomizable), null, BindingMode.TwoWay, null,
            (bindable, oldValue, newValue) =>
            {
                ((ImageGalleryCustomizable) bindable).ItemsSourceChanged(bindable, oldValue, newValue);
            });

        private readonly FontAwesomeLabel _addButton;

        public ImageGalleryCustomizable()
        {
            // Three auto rows in one star column: caption, add button, strip.
            RowDefinitions.Add(new RowDefinition {Height = GridLength.Auto});
            RowDefinitions.Add(new RowDefinition {Height = GridLength.Auto});
            RowDefinitions.Add(new RowDefinition {Height = GridLength.Auto});
            ColumnDefinitions.Add(new ColumnDefinition {Width = GridLength.Star});

            _scrollView = new ScrollView
            {
                Orientation = ScrollOrientation.Horizontal
            };

            _imageStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };

            _scrollView.Content = _imageStack;

            // The glyph at font size 120 inside a 140-high request serves as the button, centered
            // horizontally.
            _addButton = new FontAwesomeLabel
            {
                Text = FontAwesomeConstants.FACamera,
                FontSize = 120,
                HeightRequest = 140,
                Margin = new Thickness(10),
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            Label lbl = new Label
            {
                Text = "Tap to add attachment",
                Margin = new Thickness(5,0,0,0),                
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };

            Children.Add(lbl, 0,1, 0, 1);
            Children.Add(_addButton,0,1,1,2);
            Children.Add(_scrollView,0,1,2,3);
        }

        public double ImageHeight
        {
            get => (double) GetValue(ImageHeightProperty);
            set => SetValue(ImageHeightProperty, value);
        }
        public bool IsCaptionVisible
        {
            get => (bool) GetValue(IsCaptionVisibleProperty);
            set => SetValue(IsCaptionVisibleProperty, value);
        }
        public bool IsIconVisible
        {
            get => (bool) GetValue(IsIconVisibleProperty);
            set => SetValue(IsIconVisibleProperty, value);
        }

        public IList ItemsSource
        {
            get => (IList) GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate { get; set; }

        public Command AddCommand
        {
            get => (Command) GetValue(AddCommandProperty);
            set => SetValue(AddCommandProperty, value);
        }

        /// <summary>
        /// Same rebuild logic as ImageGallery: detach from the old list, rebuild, and subscribe a
        /// full-rebuild handler to a notifying new list.
        /// </summary>
        private void ItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (oldValue is INotifyCollectionChanged old)
                old.CollectionChanged -= itemsChanged;
            _imageStack.Children.Clear();

            if (ItemsSource == null)
                return;

            foreach (var item in ItemsSource)
            {
                var view = (View) ItemTemplate.CreateContent();
                if (view != null) view.BindingContext = item;
                _imageStack.Children.Add(view);
            }

            if (newValue is INotifyCollectionChanged c)
                c.CollectionChanged += itemsChanged = (sender, args) =>
                {
                    // Every notification, whatever its action, rebuilds all item views, so after a
                    // move, replace or reset the strip again matches the current list order.
                    _imageStack.Children.Clear();
                    foreach (var item in ItemsSource)
                    {
                        var view = (View) ItemTemplate.CreateContent();
                        if (view != null) view.BindingContext = item;
                        _imageStack.Children.Add(view);
                    }
                };
        }
    }
}
