// Stand-in for Xamarin.CustomControls.RepeaterView (NuGet package Xamarin.CustomControls.RepeaterView):
// a StackLayout that shows one view per item of ItemsSource, made from ItemTemplate with the item as its
// BindingContext (a template whose root is a ViewCell gives the cell's View), the EmptyTextTemplate's view
// when there are no items, a separator between items when ShowSeparator is set, and runs SelectedItemCommand
// with the item when an item is tapped. It builds its children again when ItemsSource, its contents or a
// template or separator setting changes. Only the members the app uses.
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Input;
using Xamarin.Forms;

namespace Xamarin.CustomControls
{
    public class RepeaterView : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RepeaterView), null,
                propertyChanged: OnItemsSourceChanged);

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(RepeaterView), null,
                propertyChanged: OnLayoutPropertyChanged);

        public static readonly BindableProperty EmptyTextTemplateProperty =
            BindableProperty.Create(nameof(EmptyTextTemplate), typeof(DataTemplate), typeof(RepeaterView), null,
                propertyChanged: OnLayoutPropertyChanged);

        public static readonly BindableProperty SelectedItemCommandProperty =
            BindableProperty.Create(nameof(SelectedItemCommand), typeof(ICommand), typeof(RepeaterView), null);

        public static readonly BindableProperty ShowSeparatorProperty =
            BindableProperty.Create(nameof(ShowSeparator), typeof(bool), typeof(RepeaterView), false,
                propertyChanged: OnLayoutPropertyChanged);

        public static readonly BindableProperty SeparatorHeightProperty =
            BindableProperty.Create(nameof(SeparatorHeight), typeof(double), typeof(RepeaterView), 1d,
                propertyChanged: OnLayoutPropertyChanged);

        public static readonly BindableProperty SeparatorColorProperty =
            BindableProperty.Create(nameof(SeparatorColor), typeof(Color), typeof(RepeaterView), Color.Default,
                propertyChanged: OnLayoutPropertyChanged);

        public RepeaterView()
        {
            Spacing = 0;
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public DataTemplate EmptyTextTemplate
        {
            get { return (DataTemplate)GetValue(EmptyTextTemplateProperty); }
            set { SetValue(EmptyTextTemplateProperty, value); }
        }

        public ICommand SelectedItemCommand
        {
            get { return (ICommand)GetValue(SelectedItemCommandProperty); }
            set { SetValue(SelectedItemCommandProperty, value); }
        }

        public bool ShowSeparator
        {
            get { return (bool)GetValue(ShowSeparatorProperty); }
            set { SetValue(ShowSeparatorProperty, value); }
        }

        public double SeparatorHeight
        {
            get { return (double)GetValue(SeparatorHeightProperty); }
            set { SetValue(SeparatorHeightProperty, value); }
        }

        public Color SeparatorColor
        {
            get { return (Color)GetValue(SeparatorColorProperty); }
            set { SetValue(SeparatorColorProperty, value); }
        }

        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var repeater = (RepeaterView)bindable;
            if (oldValue is INotifyCollectionChanged oldCollection)
                oldCollection.CollectionChanged -= repeater.OnCollectionChanged;
            if (newValue is INotifyCollectionChanged newCollection)
                newCollection.CollectionChanged += repeater.OnCollectionChanged;
            repeater.Populate();
        }

        private static void OnLayoutPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((RepeaterView)bindable).Populate();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Populate();
        }

        private void Populate()
        {
            Children.Clear();
            var source = ItemsSource;
            var first = true;
            if (source != null)
            {
                foreach (var item in source)
                {
                    if (!first && ShowSeparator)
                        Children.Add(new BoxView { HeightRequest = SeparatorHeight, Color = SeparatorColor });
                    first = false;
                    var view = CreateView(ItemTemplate, item);
                    if (view == null)
                        continue;
                    var tap = new TapGestureRecognizer { CommandParameter = item };
                    tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(SelectedItemCommand), source: this));
                    view.GestureRecognizers.Add(tap);
                    Children.Add(view);
                    view.BindingContext = item;
                }
            }
            if (first)
            {
                // The empty view keeps the repeater's own BindingContext (it may bind to the page's model).
                var emptyView = CreateView(EmptyTextTemplate, null);
                if (emptyView != null)
                    Children.Add(emptyView);
            }
        }

        private View CreateView(DataTemplate template, object item)
        {
            if (template is DataTemplateSelector selector)
                template = selector.SelectTemplate(item, this);
            if (template == null)
                return null;
            var content = template.CreateContent();
            if (content is ViewCell cell)
            {
                var view = cell.View;
                cell.View = null;
                return view;
            }
            return content as View;
        }
    }
}
