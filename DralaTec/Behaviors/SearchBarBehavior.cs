/*
 * Runs a bound ClearCommand whenever a SearchBar's text becomes null or empty, for example when
 * the user deletes all of it or taps the clear button. Like the list behavior, it copies the
 * search bar's BindingContext onto itself whenever that context changes. This lets the command
 * binding resolve against the bar's view model.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace DralaTec.Behaviors
{
    public class SearchBarBehavior : Behavior<SearchBar>
    {
        public static readonly BindableProperty ClearCommandProperty = BindableProperty.Create("ClearCommand", typeof(ICommand), typeof(SearchBarBehavior), null);

        public ICommand ClearCommand
        {
            get { return (ICommand)GetValue(ClearCommandProperty); }
            set { SetValue(ClearCommandProperty, value); }
        }

        protected override void OnAttachedTo(SearchBar bindable)
        {
            base.OnAttachedTo(bindable);
            attachedSearchBar = bindable;
            bindable.BindingContextChanged += SearchBar_BindingContextChanged;
            // TextChanged fires on every edit; OnClearText filters for the empty case.
            attachedSearchBar.TextChanged += OnClearText;
        }

        protected override void OnDetachingFrom(SearchBar bindable)
        {
            bindable.BindingContextChanged -= SearchBar_BindingContextChanged;
            bindable.TextChanged -= OnClearText;
            base.OnDetachingFrom(bindable);
        }

        private void SearchBar_BindingContextChanged(object sender, System.EventArgs e)
        {
            OnBindingContextChanged();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            BindingContext = attachedSearchBar.BindingContext;
        }

        private void OnClearText(object sender, System.EventArgs e)
        {
            var searchBar = sender as SearchBar;
            // Non-empty text does nothing; the command runs only when it is set and
            // CanExecute(null) returns true.
            if (string.IsNullOrEmpty(searchBar.Text))
            {
                if (ClearCommand != null && ClearCommand.CanExecute(null))
                {
                    ClearCommand.Execute(null);
                }
            }
        }

        private SearchBar attachedSearchBar;
    }
}
