/*
 * Builds a view model as its own binding context, optionally seeded with a state string, refreshes
 * it whenever the page appears, and swallows the back button.
 */
using DralaTec.ViewModels;
using Xamarin.Forms.Xaml;

namespace DralaTec.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VendorWorkInboxPage : DralaTec.UIComponents.BaseContentPage
    {


        private VendorWorkInboxViewModel vendorWorkInboxViewModel;

        public VendorWorkInboxPage()
        {
            InitializeComponent();
            // The field holds the same instance as BindingContext so OnAppearing can reach it.
            this.BindingContext = vendorWorkInboxViewModel = new VendorWorkInboxViewModel(this, null);
        }

        public VendorWorkInboxPage(string currentState)
        {
            InitializeComponent();
            this.BindingContext = vendorWorkInboxViewModel = new VendorWorkInboxViewModel(this, currentState);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();


            // Reloads on every appearance, substituting an empty string when no tab is current.
            vendorWorkInboxViewModel.ExecuteRefreshCommand(vendorWorkInboxViewModel.CurrentTab ?? "");
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so navigation does not leave the
            // page.
            return true;
        }


    }
}
