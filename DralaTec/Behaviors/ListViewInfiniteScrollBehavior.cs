/*
 * Lets a ListView ask for more data. When the item that appears is the last element of an IList
 * ItemsSource, the bound LoadMoreCommand runs, but only if CanExecute allows it. The behavior
 * copies the list's BindingContext onto itself each time that context changes. This lets
 * LoadMoreCommand bind against the same view model as the list.
 */
using System.Collections;
using System.Windows.Input;
using Xamarin.Forms;

namespace DralaTec.Behaviors
{
    public class ListViewInfiniteScrollBehavior : Behavior<ListView>
    {
        /// <summary>
        /// A bindable property, so the command can come from a binding against the copied context;
        /// it defaults to null, and while null no loading happens.
        /// </summary>
        public static readonly BindableProperty LoadMoreCommandProperty = BindableProperty.Create("LoadMoreCommand", typeof(ICommand), typeof(ListViewInfiniteScrollBehavior), null);

        public ICommand LoadMoreCommand
        {
            get { return (ICommand)GetValue(LoadMoreCommandProperty); }
            set { SetValue(LoadMoreCommandProperty, value); }
        }

        protected override void OnAttachedTo(ListView bindable)
        {
            base.OnAttachedTo(bindable);
            attachedList = bindable;
            bindable.ItemAppearing += ListView_ItemAppearing;
            bindable.BindingContextChanged += ListView_BindingContextChanged;
        }

        void ListView_BindingContextChanged(object sender, System.EventArgs e)
        {
            OnBindingContextChanged();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Copies the list's context so that bindings declared on this behavior resolve against
            // the list's view model.
            BindingContext = attachedList.BindingContext;
        }

        protected override void OnDetachingFrom(ListView bindable)
        {
            base.OnDetachingFrom(bindable);
            bindable.ItemAppearing -= ListView_ItemAppearing;
            bindable.BindingContextChanged -= ListView_BindingContextChanged;
        }

        void ListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            if (attachedList != null)
            {
                if (attachedList.ItemsSource is IList items)
                {
                    // The check compares the appearing item with the final element using Equals,
                    // so only the last item's appearance triggers loading. An ItemsSource that is
                    // not an IList never triggers it.
                    var isLastItem = Equals(e.Item, items[items.Count - 1]);
                    if (isLastItem)
                    {
                        if (LoadMoreCommand != null && LoadMoreCommand.CanExecute(null))
                        {
                            LoadMoreCommand.Execute(null);
                        }
                    }
                }
            }
        }

        private ListView attachedList;
    }
}
