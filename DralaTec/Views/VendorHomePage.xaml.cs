/*
 * Vendor home screen as a master-detail page bound to a view model that receives the page, with
 * the detail showing the work inbox inside a navigation stack.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DralaTec.ViewModels;
using DralaTec.UIComponents;

namespace DralaTec.Views
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class VendorHomePage : BaseMasterDetailPage
    {
        private VendorHomeViewModel vendorHomeViewModel;

        public VendorHomePage()
        {
            InitializeComponent();

            this.BindingContext = vendorHomeViewModel = new VendorHomeViewModel(this);
            this.Detail = new NavigationPage(new VendorWorkInboxPage());
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // States are fetched again each time the page appears, not only once at construction.
            vendorHomeViewModel.ExecuteRetrieveStatesCommand();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the back press, so the hardware back button never leaves
            // this page.
            return true;
        }

    }
}
