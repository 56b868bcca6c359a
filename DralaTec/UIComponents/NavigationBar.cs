/*
 * Builds a colored top bar as a stack layout holding one grid. Column 0 holds a back chevron
 * button, column 1 stretches for the bold title, and three auto-width columns on the right take
 * navigation items. Setting BackCommand shows or hides the back button, and TitleText is pushed
 * into the label. Any change to the NavigationBarItems collection rebuilds the right-hand columns
 * through RenderItems. Items are the content property, so children declared in markup land in that
 * collection.
 */
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace DralaTec.UIComponents
{
    [ContentPropertyAttribute(nameof(NavigationBarItems))]
    public class NavigationBar : StackLayout
    {
        /// <summary>
        /// Created in the constructor before CreateGrid, which places them. The property-changed
        /// callbacks below also write to them.
        /// </summary>
        FontAwesomeButton BackButton;
        ObservableCollection<NavigationBarItem> navigationBarItems = new ObservableCollection<NavigationBarItem>();
        Grid ItemsHolder;
        Label TitleLabel;
        /// <summary>
        /// Any non-null Command shows the back button and wires it to the command. Null hides the
        /// button and drops the command, so the button stays hidden until a command is set.
        /// </summary>
        public static readonly BindableProperty BackCommandProperty = BindableProperty.Create(nameof(BackCommand), typeof(Command), typeof(NavigationBar), null, BindingMode.TwoWay, null, (bindable, oldValue, newValue) =>
        {
            if (newValue != null && newValue is Command)
            {
                ((NavigationBar)bindable).BackButton.Command = (newValue as Command);
                ((NavigationBar)bindable).BackButton.IsVisible = true;
            }
            else
            {
                ((NavigationBar)bindable).BackButton.Command = null;
                ((NavigationBar)bindable).BackButton.IsVisible = false;
            }
        });

        public static readonly BindableProperty TitleTextProperty = BindableProperty.Create(nameof(TitleText), typeof(string), typeof(NavigationBar), string.Empty, BindingMode.TwoWay,
            null, (bindable, oldValue, newValue) =>
            {
                ((NavigationBar)bindable).TitleLabel.Text = newValue?.ToString();
            });

        public Command BackCommand
        {
            get => (Command)GetValue(BackCommandProperty);
            set => SetValue(BackCommandProperty, value);
        }

        public string TitleText
        {
            get => (string)GetValue(TitleTextProperty);
            set => SetValue(TitleTextProperty, value);
        }

        public ObservableCollection<NavigationBarItem> NavigationBarItems { get => navigationBarItems; }

        private void RenderItems()
        {
            // Grid children 0 and 1 are the back button and title added in CreateGrid, so only
            // entries after them are items. They are removed from the end so the remaining indexes
            // stay valid.
            if (ItemsHolder.Children != null && ItemsHolder.Children.Count > 2)
            {
                for (int i = ItemsHolder.Children.Count - 1; i >= 2; i--)
                {
                    ItemsHolder.Children.RemoveAt(i);
                }
            }

            if (NavigationBarItems != null && NavigationBarItems.Count > 0)
            {
                for (int i = 0; i < NavigationBarItems.Count; i++)
                {
                    // Items fill from the rightmost column leftward: with two items, item 0 lands
                    // in column 4 and item 1 in column 3.
                    ItemsHolder.Children.Add(NavigationBarItems[i], 4 - i, 0);
                }
            }
        }

        public NavigationBar()
        {
            BackgroundColor = UIConfig.BaseColor;
            BackButton = new FontAwesomeButton()
            {
                TextColor = Color.White,
                Text = FontAwesomeConstants.FAChevronLeft,
                FontSize = 30,
                IsVisible = false
            };
            // TitleText still holds its default empty string here, so the label starts blank until
            // the property is set.
            TitleLabel = new Label()
            {
                TextColor = Color.White,
                Text = TitleText,
                FontSize = 20,
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold
            };

            ItemsHolder = CreateGrid();
            // On iOS the grid gets 30 units of top padding, pushing the bar's row down.
            if (Device.RuntimePlatform == "iOS")
                ItemsHolder.Padding = new Thickness(0, 30, 0, 0);

            Children.Add(ItemsHolder);

            // Subscribed last, after ItemsHolder exists, because RenderItems writes into it.
            NavigationBarItems.CollectionChanged += (sender, args) =>
            {
                RenderItems();
            };
        }

        /// <summary>
        /// Column 0 is fixed at 60 for the back button, column 1 takes the remaining width for the
        /// title, and columns 2 to 4 size to their items.
        /// </summary>
        Grid CreateGrid()
        {
            Grid grid = new Grid()
            {
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            grid.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = 60
            });
            grid.ColumnDefinitions.Add(new ColumnDefinition()
            {
                Width = GridLength.Star
            });

            for (int i = 0; i < 3; i++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition()
                {
                    Width = GridLength.Auto
                });
            }

            grid.Children.Add(BackButton, 0, 0);
            grid.Children.Add(TitleLabel, 1, 0);

            return grid;
        }

    }
}
