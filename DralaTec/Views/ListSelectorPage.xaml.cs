/*
 * Shows a list for the user to pick from, with each row drawn by the caller's template, and hands
 * the title, items and callback to a view model that serves as the binding context and handles
 * back presses.
 */
using System.Collections;
using DralaTec.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DralaTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListSelectorPage
    {
        ListSelectorViewModel listSelectorViewModel;

        public ListSelectorPage(string title, IEnumerable items, System.Action<object> callback, DataTemplate dataTemplate)
        {
            InitializeComponent();
            this._list.ItemTemplate = dataTemplate;

            BindingContext = listSelectorViewModel = new ListSelectorViewModel(this, title, items, callback);
        }

        protected override bool OnBackButtonPressed()
        {
            listSelectorViewModel.ExecuteBackCommand();
            // Returning true cancels the platform's default back navigation, so leaving the page
            // is handled by the view model's back command alone.
            return true;
        }
    }
}
