/*
 * Hooks an extended search bar's text changes and passes each new text to the bar's SearchCommand,
 * so search runs on every keystroke. With no command set, nothing happens.
 */
using Xamarin.Forms;

namespace DralaTec.UIComponents
{
    public class SearchOnTextChangeBehavior : Behavior<ExtendedSearchBar>
    {
        protected override void OnAttachedTo(ExtendedSearchBar bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.TextChanged += Bindable_TextChanged;
        }

        protected override void OnDetachingFrom(ExtendedSearchBar bindable)
        {
            base.OnDetachingFrom(bindable);
            // Unhooked on detach so the bar no longer drives this behavior.
            bindable.TextChanged -= Bindable_TextChanged;
        }

        private void Bindable_TextChanged(object sender, TextChangedEventArgs e)
        {
            ((ExtendedSearchBar)sender).SearchCommand?.Execute(e.NewTextValue);
        }
    }
}
