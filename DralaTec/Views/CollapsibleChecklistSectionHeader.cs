/*
 * Builds a collapsible header for one checklist item as a Grid. Row 0 holds a title, two mutually
 * exclusive choices ("Not Applicable", "All In Order") and a +/- toggle; row 1 holds ContentStack,
 * which is shown only while expanded. Each choice's selection follows the item's Checked value
 * through a one-way binding. Tapping a choice writes its number to Checked and clears the other
 * choice directly. The bindable font size and colour properties push new values onto the child
 * controls.
 */
using DralaTec.Converters;
using DralaTec.Models;
using DralaTec.UIComponents;
using Xamarin.Forms;

namespace DralaTec.Views
{
    public class CollapsibleChecklistSectionHeader : Grid
    {
        /// <summary>
        /// Backing field for IsExpanded. It starts false, which matches the hidden ContentStack and
        /// the "+" text set in the constructor.
        /// </summary>
        bool isExpanded;
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(
              "FontSize",
              typeof(double),
              typeof(CollapsibleChecklistSectionHeader),
              (double)14,
              BindingMode.TwoWay,
              propertyChanged: (bindable, old, newValue) =>
              {
                  // Unboxes the new size and passes it to UpdateFontSize, which applies it to all
                  // four header texts.
                  if (newValue != null)
                      (bindable as CollapsibleChecklistSectionHeader).UpdateFontSize((double)newValue);
              });

        /// <summary>
        /// Whether the collapsible content is shown.
        /// </summary>
        public bool IsExpanded
        {
            get => isExpanded;
            set
            {
                // This chained assignment stores the flag and sets the content's visibility
                // together. The next line reads the flag back, so the toggle shows "-" when
                // expanded and "+" when collapsed.
                ContentStack.IsVisible = isExpanded = value;
                HideShow.Text = IsExpanded ? "-" : "+";
            }
        }

        /// <summary>
        /// The collapsible content.
        /// </summary>
        public StackLayout ContentStack { get; private set; }

        /// <summary>
        /// Font size of text for the header.
        /// </summary>
        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        /// <summary>
        /// Gives the title, both choices and the toggle one shared size. A bindable property's
        /// change callback does not run for its default value, so the toggle keeps its initial size
        /// of 20 until FontSize is set.
        /// </summary>
        protected void UpdateFontSize(double size) => Title.FontSize = AllInOrder.FontSize = NotApplicable.FontSize = HideShow.FontSize = size;

        /// <summary>
        /// Background color of the header.
        /// </summary>
        public Color HeaderColor
        {
            get => (Color)GetValue(HeaderColorProperty);
            set => SetValue(HeaderColorProperty, value);
        }

        /// <summary>
        /// Text color of the header.
        /// </summary>
        public Color HeaderTextColor
        {
            get => (Color)GetValue(HeaderTextColorProperty);
            set => SetValue(HeaderTextColorProperty, value);
        }

        Label Title;
        Label HideShow;
        UISelectableItem NotApplicable;
        UISelectableItem AllInOrder;
        OMTaskChecklistItem TaskCheckListItem;
        public static readonly BindableProperty HeaderColorProperty = BindableProperty.Create(
            "HeaderColor",
            typeof(Color),
            typeof(CollapsibleChecklistSectionHeader),
            Color.Navy,
            BindingMode.TwoWay,
            propertyChanged: (bindable, old, newValue) =>
            {
                // Sets the Grid's own background. The constructor places a BoxView over row 0, so
                // that row shows the BoxView's colour rather than this one.
                if (newValue != null) (bindable as CollapsibleChecklistSectionHeader).BackgroundColor = (Color)newValue;
            });

        public static readonly BindableProperty HeaderTextColorProperty = BindableProperty.Create(
            "HeaderTextColor",
            typeof(Color),
            typeof(CollapsibleChecklistSectionHeader),
            Color.White,
            BindingMode.TwoWay,
            propertyChanged: (bindable, old, newValue) =>
            {
                // Only the title takes this colour. The choices and the toggle keep the colours
                // set in the constructor.
                if (newValue != null) (bindable as CollapsibleChecklistSectionHeader).Title.TextColor = (Color)newValue;
            });

        /// <summary>
        /// Everything the property callbacks touch is created here.
        /// </summary>
        public CollapsibleChecklistSectionHeader(OMTaskChecklistItem _taskChecklistItem)
        {
            // The "BaseColor" application resource must exist, and its string form must be a hex
            // colour.
            var baseColor = Color.FromHex(Application.Current.Resources["BaseColor"].ToString());

            TaskCheckListItem = _taskChecklistItem;

            Title = new Label { Text = _taskChecklistItem.ChecklistItem.ObjectName, TextColor = Color.White };

            AllInOrder = new UISelectableItem();
            AllInOrder.Text = "All In Order";
            AllInOrder.IconColor = Color.White;
            // The item becomes the binding context, so IsSelected is derived from Checked through
            // the converter with the parameter "1". Because the binding is one-way, it never
            // writes back to Checked.
            AllInOrder.SetBinding(UISelectableItem.IsSelectedProperty, new Binding("Checked", BindingMode.OneWay, StringEqualityConverter.Instance, "1"));
            AllInOrder.BindingContext = _taskChecklistItem;
            var allInOrderTap = new TapGestureRecognizer();
            allInOrderTap.Tapped += (sender, e) =>
            {
                if (_taskChecklistItem != null)
                {
                    // Writing 1 to Checked marks this choice. The other choice is cleared
                    // directly, so at most one choice appears selected.
                    _taskChecklistItem.Checked = 1;
                    NotApplicable.IsSelected = false;
                }
            };
            AllInOrder.GestureRecognizers.Add(allInOrderTap);

            NotApplicable = new UISelectableItem();
            NotApplicable.Text = "Not Applicable";
            NotApplicable.IconColor = Color.White;
            NotApplicable.SetBinding(UISelectableItem.IsSelectedProperty, new Binding("Checked", BindingMode.OneWay, StringEqualityConverter.Instance, "2"));
            NotApplicable.BindingContext = _taskChecklistItem;
            var notApplicableTap = new TapGestureRecognizer();
            notApplicableTap.Tapped += (sender, e) =>
            {
                if (_taskChecklistItem != null)
                {
                    // This mirrors the All In Order tap, using the value 2 that the Not Applicable
                    // binding compares against.
                    _taskChecklistItem.Checked = 2;
                    AllInOrder.IsSelected = false;
                }
            };
            NotApplicable.GestureRecognizers.Add(notApplicableTap);

            HideShow = new Label
            {
                Text = "+",
                FontSize = 20,
                Margin = new Thickness(20, 0, 20, 0)
            };
            var hideShowTap = new TapGestureRecognizer();
            // Flipping the flag through the IsExpanded setter keeps the content visibility and the
            // toggle text in step.
            hideShowTap.Tapped += (sender, e) => IsExpanded = !IsExpanded;
            HideShow.GestureRecognizers.Add(hideShowTap);

            ContentStack = new StackLayout { IsVisible = false };

            /* the header grid */
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });   // For the header row.
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });   // For the collapsible content.

            // The star column gives the title whatever width is left. The other three columns size
            // to their content.
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            /* The Label title on the row 0; then the HideShow label on the last column */
            Children.Add(new BoxView { BackgroundColor = baseColor }, 0, 4, 0, 1);
            // Children.Add takes left, right, top and bottom, with right and bottom exclusive, so
            // (0, 1, 0, 1) is column 0 of row 0. The BoxView was added first, so these controls
            // draw above it.
            Children.Add(Title, 0, 1, 0, 1);
            Children.Add(NotApplicable, 1, 2, 0, 1);
            Children.Add(AllInOrder, 2, 3, 0, 1);
            Children.Add(HideShow, 3, 4, 0, 1);

            /* The row1 occupies all 4 columns */
            Children.Add(ContentStack, 0, 4, 1, 2);
        }
    }
}
